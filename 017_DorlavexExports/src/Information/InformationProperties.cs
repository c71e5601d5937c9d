/*
 * Key names for information points such as database, period, selections and user. Each constant's
 * value is identical to its identifier. Renaming a constant without changing its string, or
 * changing the string alone, therefore changes what gets stored or compared wherever these keys
 * are used.
 */
namespace Dorlavex.Exports.Information
{
    public static class InformationProperties
    {
        public const string DATA_LAST_VERIFIED = "DATA_LAST_VERIFIED";
        public const string DATABASE = "DATABASE";
        public const string DATE_EXPORTED = "DATE_EXPORTED";
        public const string DIMENSION = "DIMENSION";
        public const string FILTER = "FILTER";
        public const string FINANCIAL_COLUMNS = "FINANCIAL_COLUMNS";
        public const string FINANCIAL_LEVELS = "FINANCIAL_LEVELS";
        public const string FORMAT = "FORMAT";
        public const string LOCKED_SELECTIONS = "LOCKED_SELECTIONS";
        public const string MATRIX_SELECTIONS = "MATRIX_SELECTIONS";
        public const string MEASURE = "MEASURE";
        public const string MODE = "MODE";
        public const string PERIOD = "PERIOD";
        public const string SELECTIONS = "SELECTIONS";
        public const string STATEMENT = "STATEMENT";
        public const string STREAM = "STREAM";
        public const string USER = "USER";
        public const string VARIANCE_STREAM = "VARIANCE_STREAM";
    }
}
