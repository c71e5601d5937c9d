namespace Dorlavex.Sync.DataLoad
{
    /// <summary>
    /// Where data that broke a load rule came from.
    /// </summary>
    public enum InvalidDataOrigin
    {
        Unspecified,
        InboundData,
        ExistingData
    }
}
