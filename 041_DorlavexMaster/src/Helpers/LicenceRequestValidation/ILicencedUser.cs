/*
 * Mutable licence flags for a user, with the main licence held as a string.
 */
namespace Dorlavex.Master.Helpers.LicenceRequestValidation
{
	public interface ILicencedUser
	{
		string DorlavexLicence { get; set; }
		bool CRMLicence { get; set; }
		bool RebatesLicence { get; set; }
		bool IsTemplate { get; set; }
	}
}
