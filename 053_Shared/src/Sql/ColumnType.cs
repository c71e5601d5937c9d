namespace Shared.Sql
{
    /// <summary>
    /// The SQL Server type of a column, as read from the catalog.
    /// </summary>
    public enum ColumnType
    {
        Unknown,
        /// <summary>char / varchar</summary>
        AnsiText,
        /// <summary>nchar / nvarchar</summary>
        NText,
        /// <summary>text / ntext (the legacy large-text types)</summary>
        TinyText,
        Bit,
        TinyInt,
        SmallInt,
        Int,
        BigInt,
        Decimal,
        Float,
        Real,
        Money,
        SmallMoney,
        Date,
        DateTime,
        DateTime2,
        DateTimeOffset,
        SmallDateTime,
        Time,
        UniqueIdentifier,
        Binary,
        Xml,
    }
}
