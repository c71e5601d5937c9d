/*
 * Names four aggregate kinds; Sum is 0, so a default value means Sum, not None.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    enum AggregateType
	{
		Sum,
        Count,
        Count_Big,
        None
    }
}
