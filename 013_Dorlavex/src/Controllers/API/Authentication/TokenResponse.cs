namespace Dorlavex.Controllers.API.Authentication
{
    /// <summary>
    /// Response object of a successful auth request.
    /// </summary>
    public class TokenResponse
    {
        /// <summary>
        /// A JWT Restriction Token.
        /// </summary>
        [System.Obsolete("Soon to be removed, use Restrict instead.")]
        public string Token { get; set; }

        /// <summary>
        /// A JWT User Token.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// A JWT Restriction Token.
        /// </summary>
        public string Restrict { get; set; }
    }
}
