/*
 * Keeps saved logins: returns them as a CredentialCache, saves a set, or clears them.
 */
using System.Collections.Generic;
using System.Net;

namespace LanleVia.Click2CAD.Model.Authentication
{
    public interface ICredentialStorageService
    {
        void Clear();

        CredentialCache GetCredentialCache();

        void SaveCredentials(IEnumerable<NetworkCredentialInfo> credentials);
    }
}
