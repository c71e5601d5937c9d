using Dorlavex.Models;

namespace Dorlavex.Constants
{
    /// <summary>
    /// The data types a query result column may carry (TableResult's column DataType values).
    /// </summary>
    public static class ResultDataTypes
    {
        public const string BOOLEAN = TableResult.DATATYPE_BOOLEAN;
        public const string DATE = TableResult.DATATYPE_DATE;
        public const string DATETIME = TableResult.DATATYPE_DATETIME;
        public const string NUMBER = TableResult.DATATYPE_NUMBER;
        public const string PARAGRAPH = TableResult.DATATYPE_PARAGRAPH;
        public const string TEXT = TableResult.DATATYPE_TEXT;
    }
}
