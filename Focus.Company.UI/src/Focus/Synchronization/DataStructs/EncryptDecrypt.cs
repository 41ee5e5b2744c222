using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Focus.Synchronization.DataStructs
{
    /// <summary>
    /// Encrypts a text with a key so that it can be kept in a file and read back with the same
    /// key (the login keeps the remembered password this way): AES with the key's SHA-256 hash,
    /// a new random IV in front of the cipher text, the whole as Base64.
    /// </summary>
    public static class EncryptDecrypt
    {
        public static string EncryptString(string strPlain, string strKey)
        {
            using (Aes objAes = Aes.Create())
            {
                objAes.Key = GetKey(strKey);
                objAes.GenerateIV();
                using (MemoryStream objStream = new MemoryStream())
                {
                    objStream.Write(objAes.IV, 0, objAes.IV.Length);
                    using (CryptoStream objCrypto = new CryptoStream(objStream, objAes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] arrPlain = Encoding.UTF8.GetBytes(strPlain ?? string.Empty);
                        objCrypto.Write(arrPlain, 0, arrPlain.Length);
                    }
                    return Convert.ToBase64String(objStream.ToArray());
                }
            }
        }

        public static string DecryptString(string strCipher, string strKey)
        {
            byte[] arrCipher = Convert.FromBase64String(strCipher);
            using (Aes objAes = Aes.Create())
            {
                objAes.Key = GetKey(strKey);
                byte[] arrIV = new byte[objAes.BlockSize / 8];
                Array.Copy(arrCipher, arrIV, arrIV.Length);
                objAes.IV = arrIV;
                using (MemoryStream objStream = new MemoryStream(arrCipher, arrIV.Length, arrCipher.Length - arrIV.Length))
                using (CryptoStream objCrypto = new CryptoStream(objStream, objAes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader objReader = new StreamReader(objCrypto, Encoding.UTF8))
                    return objReader.ReadToEnd();
            }
        }

        private static byte[] GetKey(string strKey)
        {
            using (SHA256 objHash = SHA256.Create())
                return objHash.ComputeHash(Encoding.UTF8.GetBytes(strKey ?? string.Empty));
        }
    }
}
