/*
 * Factory contract that builds an IFactSourceQuery for a given IFactSource.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query
{
    interface IFactSourceQueryFactory
    {
        IFactSourceQuery Create(IFactSource factSource);
    }
}
