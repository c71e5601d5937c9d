/*
 * Conversion specs that turn a source column or a transformed-column expression into text of type
 * nvarchar.
 */
using Dorlavex.FluentSql.Expression;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class TextTargetSpecs : Specs
    {
        public TextTargetSpecs(Identifier sourceColumnName) : base(sourceColumnName) { }
        public TextTargetSpecs(TransformedColumn sourceTransformedColumn) : base(sourceTransformedColumn) { }

        public override string TargetDataType => "nvarchar";

        /// <summary>
        /// The parentheses make compound expressions convert as a whole. In SQL Server, TRY_CONVERT
        /// gives NULL instead of an error when a value cannot convert.
        /// </summary>
        public override string GenerateConversionFragment() => $"TRY_CONVERT(nvarchar(max), ({SourceExpression}))";
    }
}
