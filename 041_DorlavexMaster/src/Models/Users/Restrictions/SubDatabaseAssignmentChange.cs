namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// Assigns the selected users to the named sub-database.
/// </summary>
public sealed record SubDatabaseAssignmentChange(UserSetSelection Selection, SubDatabaseName SubDatabaseName);
