/*
 * Leaves the source column or transformed column's expression unconverted: the fragment is the
 * source expression itself, and TargetDataType returns null instead of a SQL type name.
 */
using Dorlavex.FluentSql.Expression;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class NullSpecs : Specs
    {
        public NullSpecs(Identifier sourceColumnName)
            : base(sourceColumnName)
        { }

        public NullSpecs(TransformedColumn sourceTransformedColumn)
            : base(sourceTransformedColumn)
        { }

        public override string TargetDataType => null;

        public override string GenerateConversionFragment()
        {
            return SourceExpression;
        }
    }
}
