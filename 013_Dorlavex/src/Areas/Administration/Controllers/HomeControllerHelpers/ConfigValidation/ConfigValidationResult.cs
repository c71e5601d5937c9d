/*
 * Outcome of a config check; on failure it carries the message and the offending setting key.
 */
namespace Dorlavex.Areas.Administration.Controllers.HomeControllerHelpers.ConfigValidation
{
	public class ConfigValidationResult
	{
		public bool Success { get; set; }

		public string ErrorMessage { get; set; }

		public string ErrorProperty { get; set; }
	}
}
