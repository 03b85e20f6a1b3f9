/*
 * Parses the WWW-Authenticate response header into its scheme and realm. Both public methods go
 * through GetAuthenticateDirectives, which reads the header, splits it on single spaces and
 * rejects it unless it yields at least two non-empty parts.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace LanleVia.Click2CAD.Utilities
{
#pragma warning disable CA1052 // Static holder types should be Static or NotInheritable
    public static class HttpWebResponseExtensions
#pragma warning restore CA1052 // Static holder types should be Static or NotInheritable
    {
        private const string HeaderName = "WWW-Authenticate";
        /// <summary>
        /// The capture group is greedy and takes everything between the first quote after realm=
        /// and the last quote in the part.
        /// </summary>
        private const string RealmPattern = "realm=\"(.*)\"";

        public static string GetAuthType(this HttpWebResponse response)
        {
            string[] authenticateDirectives = GetAuthenticateDirectives(response);
            // The first space-separated part is the scheme, for example "Basic" from: Basic
            // realm="Proxy".
            return authenticateDirectives[0];
        }

        public static string GetRealm(this HttpWebResponse response)
        {
            string[] authenticateDirectives = GetAuthenticateDirectives(response);
            // Only the second part is searched, so for: Basic realm="Proxy" the result is Proxy;
            // with no match the group value is an empty string.
            return Regex.Match(authenticateDirectives[1], RealmPattern).Groups[1].Value;
        }

        private static string GetAuthenticateHeader(HttpWebResponse response)
        {
            if (response == null) throw new ArgumentNullException(nameof(response));

            if (response.Headers == null) throw new ArgumentNullException("Headers");

            string realmHeader = response.Headers[HeaderName];
            // A missing or empty header is reported as ArgumentNullException naming the header.
            if (string.IsNullOrEmpty(realmHeader)) throw new ArgumentNullException(HeaderName);

            return realmHeader;
        }

        private static string[] GetAuthenticateDirectives(HttpWebResponse response)
        {
            string realmHeader = GetAuthenticateHeader(response);
            string[] directives = realmHeader.Split(' ');
            // Two consecutive spaces produce an empty part and are rejected, just like a header
            // with no realm part.
            if (directives.Length < 2 || directives.Any(string.IsNullOrEmpty))
            {
                throw new ArgumentException("The WWW-Authenticate is not a valid WWW-Authenticate header.");
            }

            return directives;
        }
    }
}
