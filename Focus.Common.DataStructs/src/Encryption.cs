using System;
using System.Security.Cryptography;
using System.Text;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Passwords as the program keeps and sends them: AES over the UTF-8 text, as Base64. The same
    /// text always gives the same cipher, so a stored password is checked by comparing ciphers, and
    /// client and services (on other machines) read each other's ciphers.
    /// </summary>
    public static class Encryption
    {
        private const string KEY_PHRASE = "Focus.Common.DataStructs.Encryption";

        public static string Encrypt(char[] arrPlain)
        {
            byte[] arrBytes = Encoding.UTF8.GetBytes(arrPlain);
            using (Aes objAes = CreateAes())
            using (ICryptoTransform objEncryptor = objAes.CreateEncryptor())
            {
                return Convert.ToBase64String(objEncryptor.TransformFinalBlock(arrBytes, 0, arrBytes.Length));
            }
        }

        /// <summary>
        /// The text of a cipher made by Encrypt; null and empty stay as they are.
        /// </summary>
        public static string Decrypt(string strCipher)
        {
            if (string.IsNullOrEmpty(strCipher))
                return strCipher;
            byte[] arrCipher = Convert.FromBase64String(strCipher);
            using (Aes objAes = CreateAes())
            using (ICryptoTransform objDecryptor = objAes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(objDecryptor.TransformFinalBlock(arrCipher, 0, arrCipher.Length));
            }
        }

        private static Aes CreateAes()
        {
            Aes objAes = Aes.Create();
            byte[] arrPhrase = Encoding.UTF8.GetBytes(KEY_PHRASE);
            using (SHA256 objSha = SHA256.Create())
                objAes.Key = objSha.ComputeHash(arrPhrase);
            using (MD5 objMd5 = MD5.Create())
                objAes.IV = objMd5.ComputeHash(arrPhrase);
            return objAes;
        }
    }
}
