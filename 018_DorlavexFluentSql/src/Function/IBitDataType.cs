namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Marks the BIT, which takes the bit styles of CONVERT.
    /// </summary>
    public interface IBitDataType : IDataType
    {
    }
}
