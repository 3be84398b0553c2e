using System;
using System.Text.RegularExpressions;
using System.Security.Principal;

namespace DorsaLixManager
{
    public static class CDbTools
    {

        /// <summary>
        /// Vérifie si la chaine de caractère passée en paramètre est un email
        /// </summary>
        /// <param name="strIn">Email à vérifier</param>
        /// <returns>true si l'email est valide</returns>
        public static bool IsValidEmail(string strIn)
        {
            // Accepts a quoted local part or dot-separated atoms with no double dots, starting and
            // ending on a letter or digit. The domain is either a bracketed dotted-number literal
            // or labels ending in a 2-6 letter suffix. A null input makes Regex.IsMatch throw.
            return Regex.IsMatch(strIn,
                  @"^(?(\"")(\""[^""]+?\""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))" +
                  @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
        }

        #region Admin

        /// <summary>
        /// Methode permettant de 'savoir' si l'utilisateur actuel est 'Administrateur'
        /// </summary>
        /// <returns>Renvoie le résultat</returns>
        public static bool IsUserAdministrator()
        {
            //bool value to hold our return value
            bool isAdmin;
            // Any failure while reading the current identity is treated as not administrator.
            try
            {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                isAdmin = false;
            }
            catch (Exception ex)
            {
                isAdmin = false;
            }
            return isAdmin;
        }
        #endregion
    }

}
