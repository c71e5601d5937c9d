/*
 * Decides whether the current requestor may act on one database, loaded by ID from the EFDatabases
 * set. Authorise looks the database up first, then dispatches on Action to a private check that
 * either returns silently or throws NotAuthorisedException. CanDesign reuses the designer rule and
 * returns it as a bool. The checks combine profile permissions, super-user status, the database's
 * owners, its per-user access rows and whether it belongs to a solution.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;

namespace Dorlavex.Master.Authorisers.Databases
{
    internal class SingleDatabaseAuthoriser : BaseAuthoriser, ISingleDatabaseAuthoriser
    {
        public enum Action
        {
            ReadInfo,
            Delete,
            Design,
            LegacySave,
            ManageFinanceCustomStatements,
            Query
        }

        public SingleDatabaseAuthoriser(Lazy<IAuthorisationRequestor> applicationUser, IMasterEntities masterEntities) : base(applicationUser)
        {
            // Only the EFDatabases set is kept from the injected entities, and every check reads
            // from it.
            Databases = masterEntities.EFDatabases;
        }

        private DbSet<EFDatabase> Databases { get; }

        /// <summary>
        /// The lookup runs before the switch, so a missing database fails there whatever the
        /// action. newOwnerIDs is read only by the LegacySave branch.
        /// </summary>
        public void Authorise(Action action, int databaseID, IEnumerable<UserId> newOwnerIDs = null)
        {
            var database = Databases.FindOrThrowNotFound<EFDatabase, Models.Database>(databaseID);

            switch (action)
            {
                case Action.ReadInfo:
                    AuthoriseRead(database);
                    break;
                case Action.Delete:
                    AuthoriseDelete(database);
                    break;
                case Action.Design:
                    AuthoriseDesign(database);
                    break;
                case Action.LegacySave:
                    AuthoriseLegacySave(database, newOwnerIDs);
                    break;
                case Action.ManageFinanceCustomStatements:
                    AuthoriseManageCustomStatements(database);
                    break;
                case Action.Query:
                    AuthoriseQuery(database);
                    break;
                default:
                    throw new ArgumentException("Unknown action type", nameof(action));
            }
        }

        public bool CanDesign(int databaseID)
        {
            var database = Databases.FindOrThrowNotFound<EFDatabase, Models.Database>(databaseID);
            return UserCanAccessDesigner(database);
        }

        /// <summary>
        /// Super users pass. Database administrators pass when the database has no owners or when
        /// the proposed owners equal the current ones; when ownership changes, they pass only if
        /// they are a current owner. Example: with owners {5, 7}, a proposal of {5, 7} passes any
        /// administrator, while a proposal of {5} passes only user 5 or user 7.
        /// </summary>
        private void AuthoriseLegacySave(EFDatabase database, IEnumerable<UserId> newOwnerIDs)
        {
            if (UserIsSuper())
                return;

            if (UserCanAdministerDatabases())
            {
                if (database.Owners.Any())
                {
                    if (DatabaseOwnersHaveChanged(database, newOwnerIDs))
                    {
                        if (UserIsOwner(database))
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

        private static bool DatabaseBelongsToSolution(EFDatabase database)
        {
            return database.SolutionID.HasValue;
        }

        private void AuthoriseQuery(EFDatabase database)
        {
            if (UserHasAccessToDatabase(database))
                return;

            throw new NotAuthorisedException();
        }

        private void AuthoriseDelete(EFDatabase database)
        {
            // Checked before the super-user test, so nobody can delete a solution database. It
            // throws a plain Exception rather than NotAuthorisedException.
            if (DatabaseBelongsToSolution(database))
                throw new Exception("Cannot delete Database that is part of a Solution.");
            
            if (UserIsSuper())
                return;

            // An administrator may delete an unowned database, or an owned one only if they are
            // listed among its owners.
            if (UserCanAdministerDatabases())
            {
                if (database.Owners.Any())
                {
                    if (UserIsOwner(database))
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

        private void AuthoriseDesign(EFDatabase database)
        {
            if (!UserCanAccessDesigner(database))
                throw new NotAuthorisedException();
        }

        private void AuthoriseManageCustomStatements(EFDatabase database)
        {
            // Both are required: the profile permission and an access row for this database.
            if (UserCanManageCustomStatements() && UserHasAccessToDatabase(database))
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Either the database administration permission or a per-user access row is enough.
        /// </summary>
        private void AuthoriseRead(EFDatabase database)
        {
            if (UserCanAdministerDatabases())
                return;

            if (UserHasAccessToDatabase(database))
                return;

            throw new NotAuthorisedException();
        }

        private bool DatabaseOwnersHaveChanged(EFDatabase database, IEnumerable<UserId> newOwnerIDs)
        {
            // True when the current owners, converted to UserId, are not SetEquals to the proposed
            // IDs.
            return !database.Owners.Select(o => UserId.From(o.ID)).SetEquals(newOwnerIDs);
        }

        /// <summary>
        /// Solution databases are refused even to super users. Other databases need super-user
        /// status, or both database and sync administration; if the database has owners, the user
        /// must also be one of them.
        /// </summary>
        private bool UserCanAccessDesigner(EFDatabase database)
        {
            if (DatabaseBelongsToSolution(database))
                return false;

            if (UserIsSuper())
                return true;

            if (UserCanAdministerDatabases() && UserCanAdministerSync())
            {
                if (database.Owners.Any())
                {
                    if (UserIsOwner(database))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        private bool UserCanAdministerDatabases()
        {
            return ApplicationUser.IsAuthorised("Administration_Databases");
        }

        private bool UserCanAdministerSync()
        {
            return ApplicationUser.IsAuthorised("Administration_Sync");
        }

        private bool UserCanManageCustomStatements()
        {
            return ApplicationUser.IsAuthorised("FinancialStatements_ManageCustomStatements");
        }

        private bool UserHasAccessToDatabase(EFDatabase database)
        {
            // Access means a UserDatabases row for this database whose UserID matches the
            // requestor's ID.
            return database.UserDatabases.Any(ud => ud.UserID == ApplicationUser.ID);
        }

        private bool UserIsOwner(EFDatabase database)
        {
            return database.Owners.Any(o => o.ID == ApplicationUser.ID);
        }

        private bool UserIsSuper()
        {
            return ApplicationUser.IsSuperUser();
        }
    }
}
