/*
 * Internal folder context that combines the public folder operations with entity-type access and
 * cloning folders from one user to another.
 */
using Dorlavex.Identity;
using EFFolder = Dorlavex.Master.Entities.Folder;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts
{
    internal interface IInternalFolderContext : IFolderContext, IEntityTypeContext<Folder, EFFolder>
    {
        void CloneForUser(UserId fromUserID, UserId toUserID);
    }
}
