namespace Shared.Security
{
    /// <summary>
    /// A user read from the LDAP directory.
    /// </summary>
    public class LDAPUser
    {
        public string Username { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
    }
}
