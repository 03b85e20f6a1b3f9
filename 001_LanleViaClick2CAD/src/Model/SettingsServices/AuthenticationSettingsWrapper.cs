/*
 * Exposes the stored Credentials string through the base Get and Set, which notify only on a real
 * change.
 */
namespace LanleVia.Click2CAD.Model.SettingsServices
{
    public class AuthenticationSettingsWrapper : SettingsWrapperBase, IAuthenticationSettingsWrapper
    {
        public string Credentials
        {
            get => Get<string>(nameof(Credentials));
            set => Set(value);
        }
    }
}
