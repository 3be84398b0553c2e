/*
 * Hashes a user key with SHA-1 to fill DES and AES key and IV arrays, then encrypts strings to
 * Base64 text and decrypts Base64 text back to strings with either algorithm. Both constructors
 * run GenerateKey once, so every later call on the instance reuses the same four arrays. Text from
 * CryptAes goes back through UncryptAes on an instance built with the same user key, and likewise
 * for DES. Decryption errors are caught and the input text is returned unchanged.
 */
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
        /// <summary>
        /// Default key, kept when the parameterless constructor is used or a null key is passed.
        /// </summary>
        string _userKey = "<USER_KEY>";
        /// <summary>
        /// Sizes match the algorithms: 8-byte DES key and IV, 32-byte AES key and 16-byte AES IV
        /// (one AES block).
        /// </summary>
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
            // Only null keeps the default; an empty string is accepted and hashed like any other
            // key.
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
                byte[] userKeyBytes = Encoding.UTF8.GetBytes(_userKey);
                SHA1CryptoServiceProvider provider = new SHA1CryptoServiceProvider();
                // SHA-1 gives 20 bytes, of which only the first eight are used below.
                byte[] hash = provider.ComputeHash(userKeyBytes);
                // Copies hash bytes 0 to 7 into the first eight positions of both key arrays.
                for (int i = 0; i < 8; i++)
                {
                    SECRETKEY_DES[i] = hash[i];
                    SECRETKEY_AES[i] = hash[i];
                }
                // Reverses the same eight bytes: j = 7 writes index 0 and j = 0 writes index 7, so
                // each IV starts with hash bytes 7, 6, ..., 0.
                for (int j = 7; j >= 0; j--)
                {
                    SECRETIV_DES[7 - j] = hash[j];
                    SECRETIV_AES[7 - j] = hash[j];
                }
                return true;
            }
            catch (Exception keyException)
            {
                // Any failure is logged and reported as false.
                SELDAREX_Logger.CLogger.Error(keyException);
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
            AesManaged aes = new AesManaged();
            // Uses the arrays filled by GenerateKey; UncryptAes must use the same pair to recover
            // the text.
            ICryptoTransform encryptor = aes.CreateEncryptor(this.SECRETKEY_AES, this.SECRETIV_AES);
            // A null text throws here, since nothing is caught in this method.
            byte[] plainBytes = Encoding.UTF8.GetBytes(text.ToCharArray());
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            // Writes the padded last block; without it the final partial block is lost. With the
            // default PKCS7 padding, "hello" (5 bytes) becomes 16 bytes, which is 24 Base64
            // characters.
            cryptoStream.FlushFinalBlock();
            // Read only after the flush, so the buffer holds the whole ciphertext.
            string cipherText = Convert.ToBase64String(memoryStream.ToArray());
            memoryStream.Close();
            cryptoStream.Close();
            return cipherText;
        }

        /// <summary>
        /// Code a string with the des algorythm
        /// </summary>
        /// <param name="text">the string to code</param>
        /// <returns>the string coded</returns>
        public string CryptDes(string text)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            ICryptoTransform encryptor = des.CreateEncryptor(this.SECRETKEY_DES, this.SECRETIV_DES);
            byte[] plainBytes = Encoding.UTF8.GetBytes(text);
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            // DES uses 8-byte blocks, so "hello" (5 bytes) becomes 8 bytes, which is 12 Base64
            // characters.
            cryptoStream.FlushFinalBlock();
            string cipherText = Convert.ToBase64String(memoryStream.ToArray());
            memoryStream.Close();
            cryptoStream.Close();
            return cipherText;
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
                AesManaged aes = new AesManaged();
                ICryptoTransform decryptor = aes.CreateDecryptor(this.SECRETKEY_AES, this.SECRETIV_AES);
                // Null or empty input is returned as is, without decryption.
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }
                // Malformed Base64 throws here and ends in the catch below.
                byte[] cipherBytes = Convert.FromBase64String(text);
                // Sized to the ciphertext, which is never shorter than the plaintext once padding
                // is removed, so the buffer always fits.
                byte[] plainBytes = new byte[cipherBytes.Length];
                MemoryStream memoryStream = new MemoryStream(cipherBytes);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                // With false, reading stops at end of stream without throwing. For 16 cipher bytes
                // of "hello", 5 bytes are filled and 11 stay zero.
                cryptoStream.ReadAtLeast(plainBytes, plainBytes.Length, false);
                memoryStream.Close();
                cryptoStream.Close();
                string decoded = Encoding.UTF8.GetString(plainBytes, 0, plainBytes.Length);
                string result = "";
                // Drops the zero characters left by the unfilled buffer tail; it also drops any
                // null characters that were in the original text.
                foreach (char c in decoded)
                {
                    if (c != 0)
                    {
                        result += c.ToString();
                    }
                }
                return result;

            }
            catch (Exception uncodeException)
            {
                SELDAREX_Logger.CLogger.Error(uncodeException);
                // On failure the caller gets the input back, still encrypted.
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
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                ICryptoTransform decryptor = des.CreateDecryptor(this.SECRETKEY_DES, this.SECRETIV_DES);
                // Same empty-input rule as UncryptAes.
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }
                byte[] cipherBytes = Convert.FromBase64String(text);
                byte[] plainBytes = new byte[cipherBytes.Length];
                MemoryStream memoryStream = new MemoryStream(cipherBytes);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
                // Buffer tail beyond the decrypted bytes stays zero and is stripped by the loop
                // below.
                cryptoStream.ReadAtLeast(plainBytes, plainBytes.Length, false);
                memoryStream.Close();
                cryptoStream.Close();
                string decoded = Encoding.UTF8.GetString(plainBytes);
                string result = "";
                foreach (char c in decoded)
                {
                    if (c != 0)
                    {
                        result += c.ToString();
                    }
                }
                return result;

            }
            catch (Exception uncodeException)
            {
                SELDAREX_Logger.CLogger.Error(uncodeException);
                // Like UncryptAes, errors return the input unchanged.
                return text;
            }
        }
        #endregion
    }
}
