/*
 * A views strategy that allows materialisation and takes the ALLOW_MATERIALISATION_NAME name. Its
 * alternative is the shared NO_ACTION strategy, so the two strategies point at each other.
 */
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.Models;

public class MaterializationOnTestOffStrategy : BuildViewsStrategy
{
	public MaterializationOnTestOffStrategy()
	{
		Name = ALLOW_MATERIALISATION_NAME;
	}

	public override bool AllowMaterialisation => true;

	public override BuildViewsStrategy GetAlternative()
	{
		return BuildViewsStrategy.NO_ACTION;
	}
}
