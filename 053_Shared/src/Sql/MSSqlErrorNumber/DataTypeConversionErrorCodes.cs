using System.Collections.Generic;

namespace Shared.Sql.MSSqlErrorNumber
{
    /// <summary>
    /// SQL Server error numbers raised when a value cannot be converted to a column's type.
    /// </summary>
    public static class DataTypeConversionErrorCodes
    {
        private static readonly HashSet<int> s_codes = new HashSet<int>
        {
            241,  // Conversion failed when converting date and/or time from character string.
            242,  // The conversion of a varchar data type to a datetime data type resulted in an out-of-range value.
            244,  // The conversion of the value overflowed an INT1/INT2 column.
            245,  // Conversion failed when converting the value to data type.
            248,  // The conversion of the value overflowed an int column.
            257,  // Implicit conversion from data type to data type is not allowed.
            293,  // Cannot convert char value to money.
            295,  // Conversion failed when converting character string to smalldatetime data type.
            296,  // The conversion of char data type to smalldatetime data type resulted in an out-of-range value.
            8114, // Error converting data type.
            8115, // Arithmetic overflow error converting to data type.
            8152, // String or binary data would be truncated.
            2628, // String or binary data would be truncated in table/column.
        };

        public static bool Contains(int errorNumber) => s_codes.Contains(errorNumber);

        public static IReadOnlyCollection<int> All => s_codes;
    }
}
