using System;
using System.Security.Cryptography;
using System.Text;

namespace Focus.Synchronization.DataStructs
{
    /// <summary>
    /// Keeps a text (the login window's remembered password) encrypted for the current Windows
    /// user (data protection); the key text is added as entropy, so it must be the same to decrypt.
    /// </summary>
    public static class EncryptDecrypt
    {
        public static string EncryptString(string strPlain, string strKey)
        {
            byte[] arrData = ProtectedData.Protect(Encoding.UTF8.GetBytes(strPlain ?? ""), Entropy(strKey), DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(arrData);
        }

        /// <summary>
        /// The text EncryptString encrypted; empty when the text can't be decrypted here (another
        /// user, another key, or not such a text).
        /// </summary>
        public static string DecryptString(string strCipher, string strKey)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(strCipher ?? ""), Entropy(strKey), DataProtectionScope.CurrentUser));
            }
            catch (CryptographicException)
            {
                return "";
            }
            catch (FormatException)
            {
                return "";
            }
        }

        private static byte[] Entropy(string strKey)
        {
            return string.IsNullOrEmpty(strKey) ? null : Encoding.UTF8.GetBytes(strKey);
        }
    }
}
