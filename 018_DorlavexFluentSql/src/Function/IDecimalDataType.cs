namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Marks the DECIMAL and NUMERIC, which allow a decimal identity.
    /// </summary>
    public interface IDecimalDataType : IDataType
    {
    }
}
