using System;
using System.Text;

namespace Focus.GSTN.API
{
    /// <summary>
    /// The e-invoice portal's signed answers: a signed invoice (or QR code) is a JSON web token,
    /// header.payload.signature, each part Base64url.
    /// </summary>
    public static class EncryptDecrypt
    {
        /// <summary>
        /// The token's header and payload as text (the signature is not checked): [0] the header,
        /// [1] the payload JSON (the signed invoice's "data"); an empty array for an empty token.
        /// </summary>
        public static string[] Decode(string sToken)
        {
            if (string.IsNullOrWhiteSpace(sToken))
            {
                return new string[0];
            }
            string[] arrParts = sToken.Split('.');
            int iCount = Math.Min(arrParts.Length, 2);
            string[] arrDecoded = new string[iCount];
            for (int i = 0; i < iCount; i++)
            {
                string sPart = arrParts[i].Replace('-', '+').Replace('_', '/');
                sPart = sPart.PadRight(sPart.Length + (4 - sPart.Length % 4) % 4, '=');
                arrDecoded[i] = Encoding.UTF8.GetString(Convert.FromBase64String(sPart));
            }
            return arrDecoded;
        }

        /// <summary>
        /// A GST network session key (Base64 text) decrypted with the session's application key (AES-256, ECB,
        /// PKCS7 padding, as the GST network encrypts it).
        /// </summary>
        public static byte[] AesDecrypt(string sEncrypted, byte[] arrKey)
        {
            byte[] arrData = Convert.FromBase64String(sEncrypted);
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = arrKey;
                aes.Mode = System.Security.Cryptography.CipherMode.ECB;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                using (System.Security.Cryptography.ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(arrData, 0, arrData.Length);
                }
            }
        }
    }
}
