namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Marks the FLOAT and REAL, which take the float styles of CONVERT.
    /// </summary>
    public interface IFloatDataType : IDataType
    {
    }
}
