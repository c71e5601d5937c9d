namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// The field set of one analytics record. Each record's nested structure class implements it;
    /// MetricsLogger.PayloadToString serialises the structure's own properties (its runtime type)
    /// as the payload, so this contract carries no members of its own.
    /// </summary>
    public interface ILogStructure
    {
    }
}
