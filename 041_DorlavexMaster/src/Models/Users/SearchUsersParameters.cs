namespace Dorlavex.Master.Models.Users
{
    /// <remarks>
    /// We do not currently use this for an API search. We return all Users, and it's the responsibility of the caller to filter.
    /// If we intended to have this as an API method, we should use this object to represent criteria, and use it to deserialise the post body
    /// </remarks>
    public class SearchUsersParameters
    {
        /// <summary>
        /// All criteria are optional strings; this type holds them but applies no filtering itself.
        /// </summary>
        public string Email { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
    }
}
