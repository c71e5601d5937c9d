// Stand-in for Microsoft.Owin.Security's AuthenticationOptions and AuthenticationMode.
namespace Microsoft.Owin.Security
{
    public enum AuthenticationMode
    {
        Active = 0,
        Passive = 1
    }

    public abstract class AuthenticationOptions
    {
        protected AuthenticationOptions(string authenticationType)
        {
            AuthenticationType = authenticationType;
            AuthenticationMode = AuthenticationMode.Active;
        }

        /// <summary>
        /// Katana's setter also copies the value to Description.AuthenticationType; this one does
        /// not.
        /// </summary>
        public string AuthenticationType { get; set; }

        public AuthenticationMode AuthenticationMode { get; set; }

        public AuthenticationDescription Description { get; set; } = new AuthenticationDescription();
    }
}
