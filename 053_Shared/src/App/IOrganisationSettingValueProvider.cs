namespace Shared.App
{
    /// <summary>
    /// Reads a setting of the organisation by name; null when it is not set.
    /// </summary>
    public interface IOrganisationSettingValueProvider
    {
        string GetValue(string name);
    }
}
