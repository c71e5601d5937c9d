namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Marks the date and time types, which take the date styles of CONVERT.
    /// </summary>
    public interface IDateTimeDataType : IDataType
    {
    }
}
