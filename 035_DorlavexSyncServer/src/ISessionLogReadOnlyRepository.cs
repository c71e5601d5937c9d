using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Server;

/// <summary>
/// Finds a session log (source or item log) by its ID, or the latest of its parent entity.
/// </summary>
public interface ISessionLogReadOnlyRepository<T>
    where T : class
{
    Result<T> GetSpecifiedLogOrGetLatestWithValidation(Maybe<int> sessionLogID, int parentEntityID, string errorMessage);

    T GetSpecifiedLogOrGetLatest(Maybe<int> sessionLogID, int parentEntityID);
}
