/*
 * Carries setting names mapped to their raw string values into ConfigValidator, which handles it
 * as a query.
 */
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Areas.Administration.Controllers.HomeControllerHelpers.ConfigValidation
{
	public class ConfigValidationCommand : IQuery<ConfigValidationResult>
	{
		public Dictionary<string, string> Values { get; set; }
	}
}
