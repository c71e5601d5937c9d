/*
 * Two join kinds; Inner is 0, so it is the default value.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
   enum JoinType
	{
		Inner,
        LeftOuter
    }
}
