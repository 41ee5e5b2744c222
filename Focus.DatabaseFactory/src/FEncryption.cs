using System;
using System.Security.Cryptography;
using System.Text;

namespace Focus.DatabaseFactory
{
    /// <summary>
    /// Secrets kept in the settings files (the database password marked "~" in DbConfig.xml) are
    /// protected for this machine through the operating system's data protection.
    /// </summary>
    public static class FEncryption
    {
        public static string Decrypt(string strCipherText)
        {
            byte[] arrPlain = ProtectedData.Unprotect(Convert.FromBase64String(strCipherText), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(arrPlain);
        }
    }
}
