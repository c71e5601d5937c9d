/*
 * Describes how a source expression converts to a target alias and data type, and generates the
 * SQL conversion fragment.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public interface ISpecs
    {
        string SourceExpression { get; }
        bool SourceIsTransformedColumn { get; }
        Identifier TargetAlias { get; }
        string TargetDataType { get; }
        string GenerateConversionFragment();
    }
}
