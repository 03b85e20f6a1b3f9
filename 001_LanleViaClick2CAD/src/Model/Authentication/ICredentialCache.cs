using System;
using System.Net;

namespace LanleVia.Click2CAD.Model.Authentication
{
    /// <summary>
    /// The logins the web clients use, by scheme and host; saved ones outlive the program.
    /// </summary>
    public interface ICredentialCache : ICredentials
    {
        void AddOrUpdate(Uri uri, string authType, NetworkCredential credential, bool save = false);

        void Save();

        void Clear();
    }
}
