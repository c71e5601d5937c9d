namespace Shared.Helpers
{
    /// <summary>
    /// The .NET type names (DataColumn.DataType.Name) that a query result's date and number columns
    /// come back as from SQL Server.
    /// </summary>
    public static class DbDataTypeCategories
    {
        public static readonly string[] DATE_TYPES = { "DateTime", "DateTimeOffset" };

        public static readonly string[] NUMBER_TYPES = { "Byte", "Int16", "Int32", "Int64", "Single", "Double", "Decimal" };
    }
}
