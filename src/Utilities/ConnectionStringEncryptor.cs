using System;
using System.Security.Cryptography;
using System.Text;

namespace Telririx.Utilities
{
    public static class ConnectionStringEncryptor
    {
        /// <summary>
        /// Unprotects the base64 of a LocalMachine ProtectedData blob into szDecrypted; false if
        /// szEncrypted is not one.
        /// </summary>
        public static bool Decrypt(string szEncrypted, ref string szDecrypted)
        {
            try
            {
                byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(szEncrypted), null, DataProtectionScope.LocalMachine);
                szDecrypted = Encoding.UTF8.GetString(plain);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
