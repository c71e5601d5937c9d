/*
 * Takes a list of solution integrations and returns the list filtered for deprecated integrations.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models.Solutions;

namespace Dorlavex.Master.Contexts.Solutions
{
	public interface ISolutionTemplateIntegrationFilter
	{
		List<Integration> FilterDeprecatedIntegrations(List<Integration> solutionIntegrations);
	}
}
