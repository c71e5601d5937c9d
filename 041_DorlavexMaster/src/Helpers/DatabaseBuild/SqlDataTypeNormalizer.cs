/*
 * Maps SQL Server type names to the coarse data-type categories that column types are compared
 * against. Anything unlisted counts as Text.
 */
using SqlDataType = Dorlavex.Database.Metadata.Property.DataType;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal class SqlDataTypeNormalizer
    {
        public SqlDataType Normalise(string sqlDataType)
        {
            SqlDataType normalisedType = SqlDataType.Text;
            // Matching is exact and case-sensitive, so "INT" or "varchar(50)" fall to the default
            // and become Text, as do unlisted types such as "char" or "money".
            switch (sqlDataType)
            {
                #region Text
                case "varchar":
                case "nvarchar":
                case "nchar":
                    normalisedType = SqlDataType.Text;
                    break;
                #endregion
                #region Number
                case "decimal":
                case "numeric":
                case "tinyint":
                case "smallint":
                case "float":
                case "int":
                case "bigint":
                    normalisedType = SqlDataType.Number;
                    break;
                #endregion
                #region Date
                // "time" is grouped with Date, while datetime and datetime2 map to the separate
                // DateTime category; "smalldatetime" and "datetimeoffset" become Text.
                case "time":
                case "date":
                    normalisedType = SqlDataType.Date;
                    break;
                case "datetime":
                case "datetime2":
                    normalisedType = SqlDataType.DateTime;
                    break;
                #endregion
                #region Flag
                case "bit":
                    normalisedType = SqlDataType.Boolean;
                    break;
                #endregion
                default:
                    normalisedType = SqlDataType.Text;
                    break;
            }
            return normalisedType;
        }
    }
}
