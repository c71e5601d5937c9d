namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// Marks the whole-number types (TINYINT to BIGINT), which allow an integer identity.
    /// </summary>
    public interface IIntegerDataType : IDataType
    {
    }
}
