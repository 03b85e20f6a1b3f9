using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class SecureStringExtension
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        /// <summary>
        /// Encrypt SecureString.
        /// </summary>
        /// <param name="input">SecureString to encrypt</param>
        /// <param name="entropy">usually use byte[] of something unqiue to app doesn't have to be secure</param>
        /// <returns>encrypted string</returns>
        public static string EncryptString(this SecureString input, byte[] entropy)
        {
            // Encrypted with DPAPI in CurrentUser scope, so only the same Windows user can decrypt
            // it, and the same entropy must be given to DecryptString. Null gives null.
            if (input == null)
            {
                return null;
            }

            //if you have an empty ssid return empty string
            if (input.Length == 0)
            {
                // An empty password is stored as an empty string, unencrypted.
                return ToInsecureString(input);
            }

            // Encoded as UTF-16, matching the Encoding.Unicode decode. The result is Base64 so it
            // can be stored as text.
            var encryptedData = ProtectedData.Protect(
                Encoding.Unicode.GetBytes(ToInsecureString(input)),
                entropy,
                DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encryptedData);
        }


        /// <summary>
        /// Decrypt String.
        /// </summary>
        /// <param name="value">string to decrypt</param>
        /// <param name="entropy">usually use byte[] of something unqiue to app doesn't have to be secure</param>
        /// <returns>decrypted SecureString</returns>
        public static SecureString DecryptString(this string value, byte[] entropy)
        {
            // When decryption fails or gives an empty result, the stored text itself becomes the
            // password, so values saved unencrypted still load. Null stays null.
            SecureString secureString = DecryptStringInternal(value, entropy);
            return secureString == null || secureString.Length == 0 ? ToSecureString(value) : secureString;
        }

        /// <summary>
        /// Decrypt String.
        /// </summary>
        /// <param name="encryptedData">string to decrypt</param>
        /// <param name="entropy">usually use byte[] of something unqiue to app doesn't have to be secure</param>
        /// <returns>decrypted SecureString</returns>
        private static SecureString DecryptStringInternal(this string encryptedData, byte[] entropy)
        {
            if (encryptedData is null)
            {
                return null;
            }

            if (string.Equals(encryptedData, string.Empty))
            {
                return ToSecureString(string.Empty);
            }

            try
            {
                var decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    entropy,
                    DataProtectionScope.CurrentUser);
                return ToSecureString(Encoding.Unicode.GetString(decryptedData));
            }
            catch
            {
                // Invalid Base64, another user's data or wrong entropy end up here. The empty
                // result makes DecryptString fall back to the raw value.
                return new SecureString();
            }
        }

        /// <summary>
        /// Converts unsecure string to SecureString
        /// </summary>
        /// <param name="input">string to convert</param>
        /// <returns>SecureString</returns>
        public static SecureString ToSecureString(this string input)
        {
            // The result is read-only; null gives null.
            if (input is null)
            {
                return null;
            }

            var secStr = new SecureString();

            foreach (var c in input)
            {
                secStr.AppendChar(c);
            }

            secStr.MakeReadOnly();
            return secStr;
        }

        /// <summary>
        /// Converts SecureString to unsecure string.
        /// </summary>
        /// <param name="input">SecureString</param>
        /// <returns>Insecure string</returns>
        public static string ToInsecureString(this SecureString input)
        {
            if (input == null)
            {
                return null;
            }

            if (input.Length == 0)
            {
                return string.Empty;
            }

            string returnValue;
            // The unmanaged BSTR copy is zeroed and freed in the finally block; the returned
            // managed string is not cleared.
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                returnValue = Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }

            return returnValue;
        }
    }
}
