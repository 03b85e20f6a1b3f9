using System.Security.Cryptography.X509Certificates;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class X509Certificate2Helper
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        /// <summary>
        /// Loads the certificate from the executable.
        /// </summary>
        /// <param name="exePath">The executable path.</param>
        public static X509Certificate2 LoadFromExecutable(string exePath)
        {
            // Reads the signer certificate of a signed file. Non-null only means a certificate was
            // found; it says nothing about whether its chain was checked.
            try
            {
                X509Certificate certificate = X509Certificate.CreateFromSignedFile(exePath);
                // An unsigned or unreadable file ends in the catch and gives null.
                return new X509Certificate2(certificate);
            }
            catch
            {
                //If there is no certificate / certificate could not be verified, null will be returned
                return null;
            }
        }
    }
}
