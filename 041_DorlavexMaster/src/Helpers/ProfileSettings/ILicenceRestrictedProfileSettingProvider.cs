/*
 * Returns a boolean setting value transformed from its base value, given the user and the setting
 * name.
 */
using Dorlavex.Master.Helpers.LicenceRequestValidation;

namespace Dorlavex.Master.Helpers.ProfileSettings
{
    public interface ILicenceRestrictedProfileSettingProvider
	{
		bool GetTransformedValue(ILicencedUser user, string name, bool baseValue);
	}
}
