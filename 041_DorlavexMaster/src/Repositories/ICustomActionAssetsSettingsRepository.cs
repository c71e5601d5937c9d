namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Where custom action code is kept in S3.
    /// </summary>
    public interface ICustomActionAssetsSettingsRepository
    {
        string BucketRegion { get; }
        string BucketName { get; }
    }
}
