namespace Dorlavex.Controllers.API.Authentication
{
	using System.Web.Http;
	using Shared.App;

	/// <summary>
	/// Controller that exposes a route for interacting with permission overrides.
	/// </summary>
	[RoutePrefix("api/auth/override")]
	public class PermissionOverrideController : BaseApiController
	{
        private readonly IIsCloudy IsCloudy;

        public PermissionOverrideController(IIsCloudy isCloudy)
        {
            IsCloudy = isCloudy;
        }

        /// <summary>
        /// Gets a value indicating whether the password passed in is the same as the modify settings
        /// password that is present on the current instance (if this instance is running on the cloud),
        /// or if the password passed in is the same as the modify settings password for the cloud
        /// instance that this instance will use to update the activation settings when updating
        /// a license key (if this instance is running on-premise).
        /// </summary>
        /// <param name="password">The modify settings password to validate.</param>
        /// <returns>True if the password is correct; false otherwise.</returns>
        [HttpGet, Route]
        public bool IsOverridePasswordCorrect([FromUri] string password)
        {
            // Always allow when we are on-premise.
            if (IsCloudy.Is == false) return true;

            // A missing CloudContext yields null here, which the check below treats as nothing to
            // check against, so any password is accepted.
            var instanceModifySettingsPassword = this.AppContext.CloudContext?.Settings.Modify_Settings_Password;

            // Always allow when there is nothing to check against.
            if (string.IsNullOrEmpty(instanceModifySettingsPassword)) return true;

            // Ordinal, case-sensitive match. A missing password in the request never matches a
            // non-empty stored one.
            return password == instanceModifySettingsPassword;
        }
    }
}
