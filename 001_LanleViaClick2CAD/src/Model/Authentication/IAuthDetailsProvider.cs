using System;
using LanleVia.Click2CAD.DataTypes.Enums;

namespace LanleVia.Click2CAD.Model.Authentication
{
    public interface IAuthDetailsProvider
    {
        /// <summary>
        /// Asks for a login to the server or proxy; null when none is given.
        /// </summary>
        AuthDetails GetAuthenticationDetails(Uri uri, ServerType serverType);
    }
}
