namespace Dorlavex.Master.Repositories
{
    /// <summary>
    /// Where Dorlavex Connect files are kept.
    /// </summary>
    public interface IDorlavexConnectSettingsRepository
    {
        string S3BucketRegion { get; }

        string S3BucketName { get; }
    }
}
