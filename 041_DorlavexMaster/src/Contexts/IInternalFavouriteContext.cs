/*
 * Internal extension of the favourite context that adds entity-type access and the IUserPurgeable
 * contract, cloning favourites between users, and deleting an EFFavourite entity with an optional
 * audit flag.
 */
using Dorlavex.Identity;
using EFFavourite = Dorlavex.Master.Entities.Favourite;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Internal interface for a favourite context
    /// </summary>
    internal interface IInternalFavouriteContext : IEntityTypeContext<Favourite, EFFavourite>, IUserPurgeable, IFavouriteContext
    {
        void CloneForUser(UserId fromUserID, UserId toUserID);
        void Delete(EFFavourite favourite, bool withAudit = false);
    }
}
