namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Global settings for the cloud keys and identifiers that token signing uses.
    /// </summary>
    public interface IJWTTokenSettingsRepository
    {
        string AWSKeyID { get; set; }
        string AWSRegion { get; set; }
        string AWSSecret { get; set; }
        string KMSKeyID { get; set; }
        string CustomerUUID { get; set; }
        string InstanceUUID { get; set; }
    }
}
