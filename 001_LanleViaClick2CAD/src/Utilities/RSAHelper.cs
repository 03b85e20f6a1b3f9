/*
 * Creates an RSA key object from the XML key format; the caller owns the returned instance and
 * must dispose it.
 */
using System.Security.Cryptography;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class RSAHelper
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        public static RSA LoadFromXml(string xml)
        {
            var rsa = RSA.Create();
            // FromXmlString throws a CryptographicException when the XML is not a valid RSA key.
            rsa.FromXmlString(xml);
            return rsa;
        }
    }
}
