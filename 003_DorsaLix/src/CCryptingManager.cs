using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;


namespace DorsaLix
{
    /// <summary>
    /// The crypting manager class encrypts and decrypts strings with the des and aes algorythms
    /// </summary>
    class CCryptingManager
    {
        #region members
        string _userKey = "<USER_KEY>";
        byte[] SECRETKEY_DES = new byte[8];
        byte[] SECRETIV_DES = new byte[8];
        byte[] SECRETKEY_AES = new byte[32];
        byte[] SECRETIV_AES = new byte[16];
        #endregion
        #region public methods

        /// <summary>
        /// Class Constructor generates the keys from the default user key
        /// </summary>
        public CCryptingManager()
        {
            this.GenerateKey();
        }

        /// <summary>
        /// Class Constructor generates the keys from the given user key
        /// </summary>
        public CCryptingManager(string userKey)
        {
            if (userKey != null)
	        {
                _userKey = userKey;
	        }
            this.GenerateKey();
        }
        /// <summary>
        /// Generate the cryptography key based on the user key
        /// </summary>
        /// <returns>true if no error have been occured</returns>
        private bool GenerateKey()
        {
            try
            {
                byte[] buffer1 = ASCIIEncoding.UTF8.GetBytes(_userKey);
                SHA1CryptoServiceProvider provider = new SHA1CryptoServiceProvider();
                byte[] buffer2 = provider.ComputeHash(buffer1);
                for (int i = 0; i < 8; i++)
                {
                    SECRETKEY_DES[i] = buffer2[i];
                    SECRETKEY_AES[i] = buffer2[i];
                }
                for (int j = 7; j >= 0; j--)
                {
                    SECRETIV_DES[7 - j] = buffer2[j];
                    SECRETIV_AES[7 - j] = buffer2[j];
                }
                return true;
            }
            catch (Exception exception1)
            {
                SELDAREX_Logger.CLogger.Error(exception1);
                return false;
            }
        }


        /// <summary>
        /// Code a string with the aes algorythm
        /// </summary>
        /// <param name="text">the string to code</param>
        /// <returns>the string coded</returns>
        public string CryptAes(string text)
        {
            AesManaged managed1 = new AesManaged();
            ICryptoTransform transform1 = managed1.CreateEncryptor(this.SECRETKEY_AES, this.SECRETIV_AES);
            byte[] buffer1 = System.Text.Encoding.UTF8.GetBytes(text.ToCharArray());
            string text1 = string.Empty;
            MemoryStream stream1 = new MemoryStream();
            CryptoStream stream2 = new CryptoStream(stream1, transform1, CryptoStreamMode.Write);
            stream2.Write(buffer1, 0, buffer1.Length);
            stream2.FlushFinalBlock();
            text1 = Convert.ToBase64String(stream1.ToArray());
            stream1.Close();
            stream2.Close();
            return text1;
        }

        /// <summary>
        /// Code a string with the des algorythm
        /// </summary>
        /// <param name="text">the string to code</param>
        /// <returns>the string coded</returns>
        public string CryptDes(string text)
        {
            DESCryptoServiceProvider provider1 = new DESCryptoServiceProvider();
            ICryptoTransform transform1 = provider1.CreateEncryptor(this.SECRETKEY_DES, this.SECRETIV_DES);
            byte[] buffer1 = System.Text.Encoding.UTF8.GetBytes(text);
            string text1 = string.Empty;
            MemoryStream stream1 = new MemoryStream();
            CryptoStream stream2 = new CryptoStream(stream1, transform1, CryptoStreamMode.Write);
            stream2.Write(buffer1, 0, buffer1.Length);
            stream2.FlushFinalBlock();
            text1 = Convert.ToBase64String(stream1.ToArray());
            stream1.Close();
            stream2.Close();
            return text1;
        }

        /// <summary>
        /// Uncode a string with the aes algorythm
        /// </summary>
        /// <param name="text">the string to uncode</param>
        /// <returns>the string uncoded</returns>
        public string UncryptAes(string text)
        {
            try
            {
                AesManaged managed1 = new AesManaged();
                ICryptoTransform transform1 = managed1.CreateDecryptor(this.SECRETKEY_AES, this.SECRETIV_AES);
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }
                byte[] buffer1 = System.Convert.FromBase64String(text);
                byte[] buffer2 = new byte[buffer1.Length];
                MemoryStream stream1 = new MemoryStream(buffer1);
                CryptoStream stream2 = new CryptoStream(stream1, transform1, CryptoStreamMode.Read);
                stream2.ReadAtLeast(buffer2, buffer2.Length, false);
                stream1.Close();
                stream2.Close();
                string text1 = System.Text.Encoding.UTF8.GetString(buffer2, 0, buffer2.Length);
                string text2 = "";
                foreach (char c1 in text1)
                {
                    if (c1 != 0)
                    {
                        text2 += c1.ToString();
                    }
                }
                return text2;

            }
            catch (Exception uncodeException)
            {
                SELDAREX_Logger.CLogger.Error(uncodeException);
                return text;
            }
        }

        /// <summary>
        /// Uncode a string with the des algorythm
        /// </summary>
        /// <param name="text">the string to uncode</param>
        /// <returns>the string uncoded</returns>
        public string UncryptDes(string text)
        {
            try
            {
                DESCryptoServiceProvider provider1 = new DESCryptoServiceProvider();
                ICryptoTransform transform1 = provider1.CreateDecryptor(this.SECRETKEY_DES, this.SECRETIV_DES);
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }
                byte[] buffer1 = System.Convert.FromBase64String(text);
                byte[] buffer2 = new byte[buffer1.Length];
                MemoryStream stream1 = new MemoryStream(buffer1);
                CryptoStream stream2 = new CryptoStream(stream1, transform1, CryptoStreamMode.Read);
                stream2.ReadAtLeast(buffer2, buffer2.Length, false);
                stream1.Close();
                stream2.Close();
                string text1 = System.Text.Encoding.UTF8.GetString(buffer2);
                string text2 = "";
                foreach (char c1 in text1)
                {
                    if (c1 != 0)
                    {
                        text2 += c1.ToString();
                    }
                }
                return text2;

            }
            catch (Exception uncodeException)
            {
                SELDAREX_Logger.CLogger.Error(uncodeException);
                return text;
            }
        }
        #endregion
    }
}
