namespace Dorlavex.Master.Contexts.Internal.Interfaces;

/// <summary>
/// Session calls for other contexts: a user's sessions go when the user is purged.
/// </summary>
internal interface IInternalSessionContext : ISessionContext, IUserPurgeable
{
}
