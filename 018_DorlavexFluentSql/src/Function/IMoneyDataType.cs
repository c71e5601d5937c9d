namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Marks the MONEY and SMALLMONEY, which take the money styles of CONVERT.
    /// </summary>
    public interface IMoneyDataType : IDataType
    {
    }
}
