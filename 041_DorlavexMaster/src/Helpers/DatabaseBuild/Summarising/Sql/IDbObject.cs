/*
 * Gives a database object a Name as an Identifier, its sole member.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    interface IDbObject
    {
        Identifier Name { get; }
    }
}
