/*
 * Holds one web access entry (name, base URL, user name, password and ID) and builds a configured
 * WAClient from it; the Validate methods return a localized error text, or null when the field is
 * filled.
 */
using ObbeTix.Tools;
using ObbeTix.Tools2;

namespace Export.Model
{
    public class WAccess
    {
        public string AccessName { get; set; } = string.Empty;

        public string WAUrl { get; set; } = string.Empty;

        public string Username { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        public WAccess() { }

        /// <summary>
        /// Unlike the other string properties, ID has no initializer and starts as null.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// A blank URL yields null instead of a client, so callers must check the result. The
        /// password is converted before it goes to SetAuth, and a null password passes null.
        /// </summary>
        public WAClient GetClient()
        {
            // Connection...
            if (string.IsNullOrWhiteSpace(WAUrl)) {
                return null;
            }

            // Create client...
            WAClient client = new WAClient();
            client.SetBaseAddress(WAUrl);
            client.SetAuth(Username, Password?.ToSecureString());

            return client;
        }

        public void CopyTo(WAccess target)
        {
            target.AccessName = AccessName;
            target.ID = ID;
            target.WAUrl =WAUrl;
            target.Username = Username;
            target.Password = Password;
        }

        public string ValidateAccessName()
        {
            if (string.IsNullOrWhiteSpace(AccessName)) {
                return Properties.Strings.Config_Error_MissingAccessName;
            }

            return null;
        }

        public string ValidateUsername()
        {
            if (string.IsNullOrWhiteSpace(Username)) {
                return Properties.Strings.Config_Error_MissingUserName;
            }

            return null;
        }

    }
}
