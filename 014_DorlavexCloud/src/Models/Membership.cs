namespace Dorlavex.Cloud.Models
{
    /// <summary>
    /// Whether a user belongs to a group, as a change set of group members states it.
    /// </summary>
    public enum Membership
    {
        Removed,
        Added
    }
}
