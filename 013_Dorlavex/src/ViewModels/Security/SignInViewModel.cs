/*
 * Plain data holder for the sign-in page: login mode flags, a placeholder, a marketing image and
 * link, remember-me and basic-login switches, and attempt-lockout state.
 */
namespace Dorlavex.ViewModels.Security
{
    public class SignInViewModel
    {
        public bool IsLDAP { get; set; }
        public string Placeholder { get; set; }
        public string MarketImageURL { get; set; }
        public string MarketTargetURL { get; set; }
        public bool ShowRememberMe { get; set; }
        public long? NextAllowedAttemptUnixTime { get; set; }
        public int RemainingLoginAttempts { get; set; }
        public bool ShowBasicLogin { get; set; }
    }
}
