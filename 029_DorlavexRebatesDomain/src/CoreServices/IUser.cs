namespace Dorlavex.Rebates.CoreServices
{
    /// <summary>
    /// The user a rebates request runs for; handlers stamp Username on what they change and ID on
    /// audit entries.
    /// </summary>
    public interface IUser
    {
        int ID { get; }

        string Username { get; }
    }
}
