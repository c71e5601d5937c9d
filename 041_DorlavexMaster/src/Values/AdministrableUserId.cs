using Dorlavex.Identity;
using Dorlavex.Master.Authorisers;
using Shared.Exceptions;
using Vogen;

namespace Dorlavex.Master.Values;

/// <summary>
/// The ID of a user whose settings the caller may administer. FromAuthorised checks that the
/// current user can administer that user; FromBypassAuth is for callers that act for the user
/// themselves or have checked already.
/// </summary>
[ValueObject(typeof(int))]
public readonly partial struct AdministrableUserId
{
    public static AdministrableUserId FromBypassAuth(int userId) => From(userId);

    /// <summary>
    /// Throws NotAuthorisedException when the current user may not administer the user.
    /// </summary>
    public static AdministrableUserId FromAuthorised(IUserAuthoriser userAuthoriser, UserId userId)
    {
        if (!userAuthoriser.CurrentUserCanAdministerUser(userId))
        {
            throw new NotAuthorisedException();
        }

        return From(userId.Value);
    }
}
