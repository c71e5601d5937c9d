namespace Dorlavex.Cloud.HealthCheck
{
    /// <summary>
    /// A health-check request that belongs to one account, found by its licence name.
    /// </summary>
    public interface IAccountSpecific
    {
        string LicenceName { get; set; }
    }
}
