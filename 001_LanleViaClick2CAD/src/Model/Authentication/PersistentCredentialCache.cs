/*
 * Credential store for web requests that keeps one entry per scheme and host. The in-memory
 * CredentialCache is loaded from the storage service the first time it is used. Credentials added
 * with save set to true go into a pending list as well, and Save writes that list to storage and
 * empties it. Clear empties the storage and the pending list, and it resets the cache so that it
 * loads again from storage on next use.
 */
using System;
using System.Collections.Generic;
using System.Net;
using LanleVia.Click2CAD.Utilities;

namespace LanleVia.Click2CAD.Model.Authentication
{
    public class PersistentCredentialCache : ICredentialCache, ICredentials
    {
        private readonly ICredentialStorageService credentialStorageService;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Lazy, so storage is not read until the first lookup or add, and it is read again after
        /// Clear replaces the instance.
        /// </summary>
        private Lazy<CredentialCache> internalCache;
        private List<NetworkCredentialInfo> itemsToSave = new List<NetworkCredentialInfo>();

        public PersistentCredentialCache(ICredentialStorageService credentialStorageService)
        {
            this.credentialStorageService = credentialStorageService;
            DefaultCache();
        }

        public void AddOrUpdate(Uri uri, string authType, NetworkCredential credential, bool save = false)
        {
            // Lookups and adds both go through the same prefix, so any path or port on the URI
            // does not change which entry is used.
            Uri uriPrefix = GetUriPrefix(uri);

            NetworkCredential cachedCredential = internalCache.Value.GetCredential(uriPrefix, authType);
            if (cachedCredential != null)
            {
                // CredentialCache.Add throws on a duplicate prefix and auth type, so an existing
                // entry is removed first to make this an update.
                internalCache.Value.Remove(uriPrefix, authType);
            }

            internalCache.Value.Add(uriPrefix, authType, credential);

            if (save)
            {
                // Any earlier pending entry for the same prefix and auth type is dropped, so only
                // the latest credential is saved.
                itemsToSave.RemoveAll(t => t.Uri.Equals(uriPrefix) && t.AuthType.Equals(authType));
                itemsToSave.Add(new NetworkCredentialInfo(uriPrefix, authType, credential));
            }
        }

        public void Clear()
        {
            // The new Lazy is not evaluated until it is used, so it loads from storage only after
            // the storage Clear below has run.
            DefaultCache();
            credentialStorageService.Clear();
            itemsToSave = new List<NetworkCredentialInfo>();
        }

        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            Uri uriPrefix = GetUriPrefix(uri);
            return internalCache.Value.GetCredential(uriPrefix, authType);
        }

        public void Save()
        {
            lock (syncRoot)
            {
                // The pending list is written and then replaced while holding the lock, so two
                // Save calls cannot write the same list twice.
                credentialStorageService.SaveCredentials(itemsToSave);
                itemsToSave = new List<NetworkCredentialInfo>();
            }
        }

        private void DefaultCache()
        {
            internalCache = new Lazy<CredentialCache>(() => credentialStorageService.GetCredentialCache());
        }

        private Uri GetUriPrefix(Uri uri)
        {
            return new Uri(uri.Scheme + Uri.SchemeDelimiter + uri.Host);
        }
    }
}
