/*
 * Declares float as the target type and takes its conversion SQL from the
 * GetConvertToNumberFragment helper, brought in by the static using, applied to the source
 * expression.
 */
using Dorlavex.FluentSql.Expression;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    using static Dorlavex.Constants.ETL.Build.CommonDataTypeConversions;

    public class NumberTargetSpecs : Specs
    {
        public NumberTargetSpecs(Identifier sourceColumnName)
            : base(sourceColumnName)
        { }

        public NumberTargetSpecs(TransformedColumn sourceTransformedColumn)
            : base(sourceTransformedColumn)
        { }

        public override string TargetDataType => "float";

        public override string GenerateConversionFragment()
        {
            return GetConvertToNumberFragment(SourceExpression);
        }
    }
}
