/*
 * Builds a SQL expression that converts a source column or transformed column to bit. Values found
 * in the shared true list become 1, values in the false list become 0, and anything else becomes
 * NULL.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class BooleanTargetSpecs : Specs
    {
        public BooleanTargetSpecs(Dorlavex.FluentSql.Expression.Identifier sourceColumnName)
            : base(sourceColumnName)
        {

        }

        public BooleanTargetSpecs(Models.Project.TransformedColumn sourceTransformedColumn)
            : base(sourceTransformedColumn)
        {

        }

        public override string TargetDataType
        {
            get { return "bit"; }
        }

        public override string GenerateConversionFragment()
        {
            if (SourceIsTransformedColumn)
            {
                // A transformed column's expression is cast to varchar(50) before lower() so that
                // it can be compared with the text lists. A plain column is lowered directly.
                return "case when (lower(cast((" + SourceExpression + ") as varchar(50))) in (" +
                       Shared.Constants.ListOfTrueValues + ")) then 1 when (lower(cast((" + SourceExpression + ") as varchar(50))) in (" +
                       Shared.Constants.ListOfFalseValues + ")) then 0 else NULL end";
            }

            return "case when (lower(" + SourceExpression + ") in (" +
                   Shared.Constants.ListOfTrueValues + ")) then 1 when (lower(" + SourceExpression + ") in (" +
                   Shared.Constants.ListOfFalseValues + ")) then 0 else NULL end";
        }
    }
}
