using System.Security;

namespace LanleVia.Click2CAD.Model.Authentication
{
    /// <summary>
    /// Provides access to object encapsulating authentication credentials
    /// </summary>
    public sealed class AuthDetails
    {
        #region Constructors

        /// <summary>
        /// Creates instance of the object encapsulating authentication credentials.
        /// </summary>
        /// <param name="userName">The username.</param>
        /// <param name="password">The password securestring.</param>
        /// <param name="rembemberMe">Determines if the user wishes to cache the given username and password.</param>
        public AuthDetails(string userName, SecureString password, bool rembemberMe)
        {
            // Values are stored exactly as passed. Nothing is checked, so a null user name or
            // password reaches the properties unchanged.
            UserName = userName;
            // The SecureString reference is kept, not copied. Disposing it elsewhere affects this
            // object as well.
            Password = password;
            RembemberMe = rembemberMe;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Provides access to the password securestring.
        /// </summary>
        public SecureString Password { get; }

        
        /// <summary>
        /// Returns a value showing if the user wishes to cache the given username and password.
        /// </summary>
        public bool RembemberMe { get; }

        /// <summary>
        /// Provides access to the username.
        /// </summary>
        public string UserName { get; }

        #endregion
    }
}
