/*
 * Two predicate kinds, internal to the assembly; LessThanOrEqualTo is the default value.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal enum PredicateType
    {
        LessThanOrEqualTo,
        In
    }
}
