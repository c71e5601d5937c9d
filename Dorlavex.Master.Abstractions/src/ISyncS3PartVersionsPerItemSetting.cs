namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// How many stored part versions an item keeps in S3.
    /// </summary>
    public interface ISyncS3PartVersionsPerItemSetting
    {
        int VersionsPerItemLimit { get; }
    }
}
