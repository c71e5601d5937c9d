namespace Dorlavex.Query
{
    /// <summary>
    /// Resolves the user a query runs as: the given run-as user, or the current user when none is given.
    /// </summary>
    public interface IQueryUserContext
    {
        IQueryUser GetRunAsUserOrDefault(int? runAsUserID = null);
    }
}
