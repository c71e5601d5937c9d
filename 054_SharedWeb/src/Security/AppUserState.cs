using System.Collections.Generic;
using System.Security.Claims;

namespace Shared.Web.Security
{
    // Information related to the current user or session that may vary across Request boundaries.
    public class AppUserState
    {
        private ClaimsIdentity identity;

        /// <summary>
        /// Username is trimmed. A null or empty username leaves Username null.
        /// </summary>
        public AppUserState(int id, string username)
        {
            ID = id;
            if (!string.IsNullOrEmpty(username))
            {
                Username = username.Trim();
            }
        }

        public AppUserState(Dorlavex.Master.Models.User user)
            : this(user.ID, user.Username)
        {
        }

        public int ID { get; private set; }
        public string Username { get; private set; }

        /// <summary>
        /// Built on the first call and cached. ID and Username are set only in the constructor, so
        /// the cached identity always matches them.
        /// </summary>
        public ClaimsIdentity ToCookieIdentity()
        {
            if (identity != null)
            {
                // return cached identity
                return identity;
            }

            // The ClaimsIdentity is persisted to a cookie so that we can restore the
            // the identity on subsequent requests

            var claims = new List<Claim>
            {
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", ID.ToString()),
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", Username)
            };

            // A non-empty authentication type makes the identity report IsAuthenticated as true.
            identity = new ClaimsIdentity(claims, "ApplicationCookie");
            return identity;
        }
    }
}
