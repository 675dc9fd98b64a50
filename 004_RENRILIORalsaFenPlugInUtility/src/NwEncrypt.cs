using System;
using System.Security.Cryptography;
using System.Text;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    /// <summary>
    /// Encrypts a secret for storing (for example in the registry) so that only the same user
    /// can decrypt it.
    /// </summary>
    public class NwEncrypt
    {
        public byte[] Encrypt(string text)
        {
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
        }

        public string Decrypt(byte[] data)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser));
        }
    }
}
