/*
 * Checks, one sync source at a time, whether the current user may read, change, delete or re-own
 * it. Each public check returns quietly when allowed and throws when not: NotAuthorisedException,
 * or NotValidException for changes to internally managed sources. Overloads taking an ID load the
 * source first and delegate to the entity overloads. Rights come from named permissions,
 * privileged and super-user status, and whether the user is among the source's owners. Several
 * checks treat a source with no owners as shared. The source and item sets are read lazily, so
 * checks needing no lookup never touch them.
 */
using Dorlavex.SharedModels;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Contexts.SyncSource.Authorisation
{
    public class SingleSourceAuthoriser : ISingleSourceAuthoriser
    {
        public SingleSourceAuthoriser(IAuthorisationRequestor applicationUser, ISyncEntities syncEntities)
        {
            ApplicationUser = applicationUser;

            // Lazy defers reading the sets from syncEntities until a check first needs a lookup by
            // ID.
            LazyAllSources = new Lazy<IDbSet<EFSource>>(() => syncEntities.EFSources);
            LazyAllItems = new Lazy<IDbSet<EFItem>>(() => syncEntities.EFItems);
        }

        private Lazy<IDbSet<EFSource>> LazyAllSources { get; }
        private Lazy<IDbSet<EFItem>> LazyAllItems { get; }
        private IDbSet<EFSource> AllSources => LazyAllSources.Value;
        private IAuthorisationRequestor ApplicationUser { get; }

        /// <summary>
        /// Any action on a source's items needs only read access to that source.
        /// </summary>
        public void AuthoriseAnyActionWithItems(int sourceID)
        {
            AuthoriseRead(sourceID);
        }

        public void AuthoriseAnyActionWithItems(EFSource source)
        {
            AuthoriseRead(source);
        }

        public void AuthoriseAnyActionForItem(int itemID)
        {
            // The item is loaded only to reach its source; the read rules then decide.
            var item = LazyAllItems.Value.FindOrThrowNotFound(itemID);
            AuthoriseRead(item.Source);
        }

        public void AuthoriseWriteActionWithViews()
        {
            if (!ApplicationUser.IsAuthorised("Administration_SyncViews"))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// Reading views needs the same right as writing them.
        /// </summary>
        public void AuthoriseReadActionWithViews()
        {
            if (!ApplicationUser.IsAuthorised("Administration_SyncViews"))
            {
                throw new NotAuthorisedException();
            }
        }

        /// <summary>
        /// Standard sources exclude user-upload sources, rejected as not authorised, and internally
        /// managed ones, rejected as invalid; no user right is checked here.
        /// </summary>
        public void AuthoriseWriteToStandardSource(int sourceID)
        {
            var source = AllSources.FindOrThrowNotFound(sourceID);

            if (source.IsUserUploadSource)
            {
                throw new NotAuthorisedException("The chosen source is a User Upload only source");
            }

            if (source.IsInternalManagedSource)
            {
                throw new NotValidException(nameof(EFSource.Type), nameof(EFSource.Name), new List<Message>
                {
                    new(nameof(EFSource.Type), MultiLingual.LanguageResources.Language.InternallyManagedSourcesCannotBeModifiedExternally),
                });
            }
        }

        /// <summary>
        /// The source type is checked first, so even super users are refused on a non-upload
        /// source. After that, admins pass, then upload users who own it, then upload users on an
        /// ownerless, non-personal source.
        /// </summary>
        public void AuthoriseWriteActionWithUserSource(int sourceID)
        {
            var source = AllSources.FindOrThrowNotFound(sourceID);

            if (!source.IsUserUploadSource)
            {
                throw new NotAuthorisedException("The chosen source is not a User Upload source");
            }

            if (UserIsSuperUser() || UserCanAdministerSync())
            {
                return;
            }

            if (UserIsUploadUser() && UserIsOwner(source))
            {
                return;
            }

            // Example: any upload user may write to an ownerless shared upload source, but not to
            // an ownerless personal one.
            if (UserIsUploadUser() && !source.SourceOwners.Any() && !source.IsAPersonalSource)
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Super-user status, the sync admin right or the upload right each suffice.
        /// </summary>
        public void AuthoriseUserSourceCreation()
        {
            if (UserIsSuperUser() || UserCanAdministerSync() || UserIsUploadUser())
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseInternalManagedSourceCreation()
        {
            if (UserIsSuperUser())
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        private void AuthoriseInternalManagedSourceDeletion()
        {
            if (UserIsSuperUser())
            {
                return;
            }

            throw new NotAuthorisedException(MultiLingual.LanguageResources.Language.YouAreNotAuthorisedToDeleteThisSourceAsItIsInternallyManaged);
        }

        /// <summary>
        /// Needs Administration_Sync; privileged or super-user status alone does not pass.
        /// </summary>
        public void AuthoriseCreate()
        {
            if (UserCanAdministerSync())
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseDelete(int sourceID)
        {
            var source = AllSources.FindOrThrowNotFound(sourceID);
            AuthoriseDelete(source);
        }

        public void AuthoriseDelete(EFSource source)
        {
            if (source == null)
            {
                return;
            }

            // Internally managed sources are decided by super-user status alone, before the
            // privileged shortcut, so privileged users who aren't super users cannot delete them.
            if (source.IsInternalManagedSource)
            {
                AuthoriseInternalManagedSourceDeletion();
                return;
            }

            if (UserIsPrivileged())
            {
                return;
            }

            // Sync admins may delete ownerless sources or sources they own; an owner without
            // Administration_Sync is refused.
            if (UserCanAdministerSync())
            {
                if (source.SourceOwners.Any())
                {
                    if (UserIsOwner(source))
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Passes for owners, sync admins, or upload users on ownerless upload sources; privileged
        /// status is not consulted here.
        /// </summary>
        public void AuthoriseRead(EFSource source)
        {
            if (UserIsOwner(source))
            {
                return;
            }

            if (UserCanAdministerSync())
            {
                return;
            }

            if (UserIsUploadUser() && source.IsUserUploadSource && !source.SourceOwners.Any())
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseRead(int sourceID)
        {
            var source = AllSources.FindOrThrowNotFound(sourceID);
            AuthoriseRead(source);
        }

        public void AuthoriseReadData(int sourceID)
        {
            var source = AllSources.FindOrThrowNotFound(sourceID);
            AuthoriseReadData(source);
        }

        /// <summary>
        /// Looser than AuthoriseRead: privileged users and owners pass, and any user passes when
        /// the source has no owners.
        /// </summary>
        public void AuthoriseReadData(EFSource source)
        {
            if (UserIsPrivileged())
            {
                return;
            }

            if (UserIsOwner(source))
            {
                return;
            }

            if (source.SourceOwners.Count == 0)
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseSetOwners(int sourceId, IEnumerable<int> newOwnerIDs)
        {
            var source = AllSources.FindOrThrowNotFound(sourceId);
            AuthoriseSetOwners(source, newOwnerIDs);
        }

        /// <summary>
        /// Example: user 7 may set the owners to exactly [7] on a source named User_7 without
        /// holding any right. newOwnerIDs is enumerated several times, so it should be stable
        /// across enumerations.
        /// </summary>
        public void AuthoriseSetOwners(EFSource source, IEnumerable<int> newOwnerIDs)
        {
            if (newOwnerIDs.Count() == 1
                && newOwnerIDs.Single() == ApplicationUser.ID
                && source.Name == ("User_" + newOwnerIDs.Single()))
            {
                return;
            }

            if (UserIsPrivileged())
            {
                return;
            }

            // Sync admins may set owners on an ownerless source, resubmit the unchanged owner set,
            // or change the owners of a source they own.
            if (UserCanAdministerSync())
            {
                if (source.SourceOwners.Any())
                {
                    if (SourceOwnersHaveChanged(source, newOwnerIDs))
                    {
                        if (UserIsOwner(source))
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            throw new NotAuthorisedException();
        }

        public void AuthoriseUpdate(int sourceID, bool newIsLockedValue)
        {
            var source = AllSources.FindOrThrowNotFound(sourceID);
            AuthoriseUpdate(source, newIsLockedValue);
        }

        public void AuthoriseUpdate(EFSource source, bool newIsLockedValue)
        {
            // No user, super users included, may update an internally managed source through this
            // check.
            if (source.IsInternalManagedSource)
            {
                throw new NotValidException(nameof(EFSource.Type), nameof(EFSource.Name), new List<Message>
                {
                    new(nameof(EFSource.Type), MultiLingual.LanguageResources.Language.InternallyManagedSourcesCannotBeModifiedExternally),
                });
            }

            if (UserIsOwner(source))
            {
                return;
            }

            if (UserIsPrivileged())
            {
                return;
            }

            // A sync admin who isn't an owner may update anything but the lock flag; changing
            // IsLocked needs ownership or privileged status.
            if (UserCanAdministerSync() && newIsLockedValue == source.IsLocked)
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Updating a source's sub-resources needs only read access to it.
        /// </summary>
        public void AuthoriseUpdateSubResources(int sourceID)
        {
            var source = AllSources.FindOrThrowNotFound(sourceID);
            AuthoriseRead(source);
        }

        /// <summary>
        /// Only super users may update column mappings.
        /// </summary>
        public void AuthoriseUpdateColumnMappings()
        {
            if (!UserIsSuperUser())
            {
                throw new NotAuthorisedException();
            }
        }

        private static bool SourceOwnersHaveChanged(EFSource source, IEnumerable<int> newOwnerIDs)
        {
            var existingOwnerIDs = source.SourceOwners.Select(o => o.OwnerID);
            var haveChanged = !newOwnerIDs.SetEquals(existingOwnerIDs);
            return haveChanged;
        }

        private bool UserCanAdministerSync()
        {
            return ApplicationUser.IsAuthorised("Administration_Sync");
        }

        private bool UserIsUploadUser()
        {
            return ApplicationUser.IsAuthorised("FileUpload_AllowFileUpload");
        }

        /// <summary>
        /// Ownership means the user's ID appears among the source's owner records; a source with no
        /// owners has none.
        /// </summary>
        private bool UserIsOwner(EFSource source)
        {
            return source.SourceOwners.Any(o => o.OwnerID == ApplicationUser.ID);
        }

        private bool UserIsPrivileged()
        {
            return ApplicationUser.IsPrivilegedUser();
        }

        private bool UserIsSuperUser()
        {
            return ApplicationUser.IsSuperUser();
        }
    }
}
