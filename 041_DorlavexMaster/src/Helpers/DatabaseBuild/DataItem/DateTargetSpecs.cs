/*
 * Converts a source column or transformed column to a SQL date using a CONVERT style code, 103
 * (dd/mm/yyyy) by default.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class DateTargetSpecs : Specs, IDateTargetSpecs
    {
        public DateTargetSpecs(Dorlavex.FluentSql.Expression.Identifier sourceColumn, int dateFormat = 103)
            : base(sourceColumn)
        {
            DateFormat = dateFormat;
        }

        public DateTargetSpecs(Models.Project.TransformedColumn sourceTransformedColumn, int dateFormat = 103)
            : base(sourceTransformedColumn)
        {
            DateFormat = dateFormat;
        }

        public int DateFormat { get; }

        public override string TargetDataType { get { return "date"; } }

        public override string GenerateConversionFragment()
        {
            // NULLIF turns an empty string into NULL, and TRY_CONVERT returns NULL instead of
            // failing on unparseable text.
            return $"TRY_CONVERT(date, NULLIF(({SourceExpression}),''), {DateFormat})";
        }
    }
}
