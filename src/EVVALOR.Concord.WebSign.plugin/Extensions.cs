using System;
using System.Security.Cryptography;
using System.Text;

namespace EVVALOR.Concord.WebSign.plugin
{
    internal static class Extensions
    {
        /// <summary>
        /// True when both the username and the encrypted password are saved.
        /// </summary>
        internal static bool HasCredentials(this Properties.Settings settings)
        {
            return !string.IsNullOrEmpty(settings.CSUsername) && !string.IsNullOrEmpty(settings.CSPassEnc);
        }

        /// <summary>
        /// The password protected for the current Windows user, kept as Base64.
        /// </summary>
        internal static string UserEncrypt(string plain)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(plain), null, DataProtectionScope.CurrentUser));
        }

        internal static string UserDecrypt(string encrypted)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.CurrentUser));
        }
    }
}
