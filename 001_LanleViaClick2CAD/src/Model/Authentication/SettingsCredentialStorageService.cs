/*
 * Persists network credentials in the authentication settings as a JSON dictionary and rebuilds
 * them into a CredentialCache. Each entry is keyed by "uri_authType" and stores the user name, the
 * password encrypted with fixed entropy, and the domain. GetCredentialCache replaces the in-memory
 * dictionary with what is stored. SaveCredentials merges into that dictionary before writing it
 * back, so loading first keeps the earlier stored entries in the saved result.
 */
using LanleVia.Click2CAD.Model.SettingsServices;
using LanleVia.Click2CAD.Utilities;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace LanleVia.Click2CAD.Model.Authentication
{
    public class SettingsCredentialStorageService : ICredentialStorageService
    {
        #region Fields

        /// <summary>
        /// Extra entropy passed to both EncryptString and DecryptString. The same bytes must be
        /// used for both, or stored passwords cannot be decrypted.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.Unicode.GetBytes("Sample New Entropy");
        
        private readonly IAuthenticationSettingsWrapper authenticationSettingsWrapper;
        
        /// <summary>
        /// Working copy of the stored entries: the key is "uri_authType" and the value is
        /// [userName, encryptedPassword, domain].
        /// </summary>
        private Dictionary<string, string[]> credentialsDict = new Dictionary<string, string[]>();

        #endregion 

        #region Constructors

        public SettingsCredentialStorageService(IAuthenticationSettingsWrapper authenticationSettingsWrapper)
        {
            this.authenticationSettingsWrapper = authenticationSettingsWrapper;
        }
        
        #endregion

        #region Methods     

        public void Clear()
        {
            credentialsDict.Clear();

            // Settings are saved only when something was stored, which avoids a needless write
            // when they are already empty.
            if (authenticationSettingsWrapper.Credentials != null)
            {
                authenticationSettingsWrapper.Credentials = null;
                authenticationSettingsWrapper.Save();
            }
        }

        public CredentialCache GetCredentialCache()
        {
            var credCache = new CredentialCache();

            if (String.IsNullOrEmpty(authenticationSettingsWrapper.Credentials))
            {
                return credCache;
            }

            // Unreadable JSON yields an empty cache instead of an exception, and credentialsDict
            // keeps its previous content.
            try
            {
                credentialsDict = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(authenticationSettingsWrapper.Credentials);
            }
            catch
            {
                return credCache;
            }

            // The JSON literal null deserializes to null, and this also gives an empty cache.
            if (credentialsDict == null)
            {
                return credCache;
            }
            
            foreach (var pair in credentialsDict)
            {
                FromCredentialKey(pair.Key, out var uri, out var authType);
                // Array positions match ToStringArray: 0 is the user name, 1 is the encrypted
                // password, 2 is the domain.
                var nc = new NetworkCredential(pair.Value[0], pair.Value[1].DecryptString(Entropy), pair.Value[2]);
                credCache.Add(uri, authType, nc);
            }

            return credCache;
        }
        
        public void SaveCredentials(IEnumerable<NetworkCredentialInfo> credentials)
        {
            if (credentials == null) throw new ArgumentNullException("credentials");

            foreach (var info in credentials)
            {
                var key = GetCredentialKey(info.Uri, info.AuthType);
                // Removing first makes a later credential for the same URI and auth type replace
                // the old one, since Add throws on a duplicate key.
                if (credentialsDict.ContainsKey(key))
                {
                    credentialsDict.Remove(key);
                }

                credentialsDict.Add(key, ToStringArray(info.Credential));
            }

            // With nothing in the dictionary, the settings are left untouched, so an empty save
            // never overwrites what is stored.
            if (credentialsDict.Any())
            {
                authenticationSettingsWrapper.Credentials = JsonConvert.SerializeObject(credentialsDict);
                authenticationSettingsWrapper.Save();
            }
        }

        private void FromCredentialKey(string credentialKey, out Uri uri, out string authType)
        {
            var separatorIndex = credentialKey.LastIndexOf('_');
            uri = new Uri(credentialKey.Substring(0, separatorIndex), UriKind.RelativeOrAbsolute);
            authType = credentialKey.Substring(separatorIndex + 1);
        }

        private string GetCredentialKey(Uri uri, string authType)
        {
            return $"{uri}_{authType}";
        }

        private string[] ToStringArray(NetworkCredential credential)
        {
            return new string[]
            {
                credential.UserName,
                  credential.SecurePassword.EncryptString(Entropy),
                  credential.Domain,
            };
        }
        
        #endregion
    }
}
