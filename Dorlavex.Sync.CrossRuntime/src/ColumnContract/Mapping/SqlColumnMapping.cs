using System;
using System.Globalization;

namespace Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping
{
    /// <summary>
    /// Maps a database column type to a sync data type code, the inverse of the server's mapping
    /// of codes to SQL types.
    /// </summary>
    public static class SqlColumnMapping
    {
        private const int MAX_TEXT_LENGTH = 8000;
        private const int MAX_UNICODE_TEXT_LENGTH = 4000;
        private const int MAX_DECIMALS = 6;
        private const string DATE_TYPE = "D2SCZ";

        /// <summary>
        /// dbType is the SQL type name (e.g. "nvarchar", "decimal"), matched ignoring case; length,
        /// scale and precision are its numbers as text, empty when unknown. An unknown or missing
        /// dbType falls back to clrType; with neither known the result is "X:{dbType}".
        /// Examples: ("varchar", "50") gives "T50", ("nvarchar", "-1") gives "U", ("decimal",
        /// scale "2") gives "N2", scale "8" gives "F", ("geometry") gives "X:geometry".
        /// </summary>
        public static string MapDbDataTypeToSyncDataType(string dbType, Type clrType, string length, string scale, string precision)
        {
            switch (dbType?.Trim().ToLowerInvariant())
            {
                case "bit":
                    return "B";
                case "tinyint":
                case "smallint":
                case "int":
                    return "N0";
                case "bigint":
                    return "NB";
                case "decimal":
                case "numeric":
                    return NumberWithDecimals(ParseOrNull(scale) ?? 0);
                case "money":
                case "smallmoney":
                    return NumberWithDecimals(ParseOrNull(scale) ?? 4);
                case "float":
                case "real":
                    return "F";
                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                    return DATE_TYPE;
                case "char":
                case "varchar":
                case "text":
                    return Text("T", ParseOrNull(length), MAX_TEXT_LENGTH);
                case "nchar":
                case "nvarchar":
                case "ntext":
                    return Text("U", ParseOrNull(length), MAX_UNICODE_TEXT_LENGTH);
                case "sysname":
                    return "U128";
                case "uniqueidentifier":
                    return "UI";
            }

            return MapClrType(clrType, ParseOrNull(length)) ?? $"X:{dbType}";
        }

        private static string MapClrType(Type clrType, int? length)
        {
            if (clrType == null)
            {
                return null;
            }

            switch (Type.GetTypeCode(clrType))
            {
                case TypeCode.Boolean:
                    return "B";
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                    return "N0";
                case TypeCode.Int64:
                    return "NB";
                case TypeCode.Decimal:
                    return "N" + MAX_DECIMALS;
                case TypeCode.Single:
                case TypeCode.Double:
                    return "F";
                case TypeCode.DateTime:
                    return DATE_TYPE;
                case TypeCode.String:
                    return Text("U", length, MAX_UNICODE_TEXT_LENGTH);
            }

            return clrType == typeof(Guid) ? "UI" : null;
        }

        /// <summary>
        /// More than six decimals are kept as floating point.
        /// </summary>
        private static string NumberWithDecimals(int decimals) =>
            decimals > MAX_DECIMALS ? "F" : "N" + decimals;

        /// <summary>
        /// No length, -1 (max) or a length over the type's limit gives the code without a length.
        /// </summary>
        private static string Text(string code, int? length, int maxLength) =>
            length.HasValue && length.Value > 0 && length.Value <= maxLength ? code + length.Value : code;

        private static int? ParseOrNull(string value) =>
            int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var result) ? result : (int?)null;
    }
}
