/*
 * A views strategy that forbids materialisation and takes the NO_ACTION_NAME name. Its alternative
 * is the shared ALLOW_MATERIALISATION strategy, which in turn points back to NO_ACTION.
 */
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.Models;

public class MaterializationOffTestOnStrategy : BuildViewsStrategy
{
	public MaterializationOffTestOnStrategy()
	{
		Name = NO_ACTION_NAME;
	}

	public override bool AllowMaterialisation => false;

	public override BuildViewsStrategy GetAlternative()
	{
		return BuildViewsStrategy.ALLOW_MATERIALISATION;
	}
}
