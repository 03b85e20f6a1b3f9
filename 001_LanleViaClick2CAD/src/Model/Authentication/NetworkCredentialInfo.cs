/*
 * Holds a credential together with the URI and authentication type it applies to, which is the
 * triple that a CredentialCache entry is added with.
 */
using System;
using System.Net;

namespace LanleVia.Click2CAD.Model.Authentication
{
    public class NetworkCredentialInfo
    {
        #region Constructors
        
        public NetworkCredentialInfo(Uri uri, string authType, NetworkCredential credential)
        {
            Uri = uri;
            AuthType = authType;
            Credential = credential;
        }

        /// <summary>
        /// Wraps a plain user name and password in a new NetworkCredential and chains to the first
        /// constructor.
        /// </summary>
        public NetworkCredentialInfo(Uri uri, string authType, string userName, string password)
         : this(uri, authType, new NetworkCredential(userName, password))
        { }
        
        #endregion

        #region Properties
        
        public string AuthType { get; set; }

        public NetworkCredential Credential { get; set; }

        public Uri Uri { get; set; }
        
        #endregion
    }
}
