/*
 * Manages the rows that grant a user access to a database, each with a default period, restriction
 * XML, display sequence and sub-database name. Create and Update validate, stamp ModifiedOn with
 * the provider's UTC time, record an audit entry and then call SaveChanges. Delete removes the
 * row, audits and saves, then has the sequence service renumber the user's remaining rows.
 * FindByDatabaseIDAndUserID returns null for a missing pair, while GetByDatabaseIDAndUserID throws
 * NotFoundException. In Create and Update every check throws before the entity is added or
 * changed.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.RestrictionXmlUtilities;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    internal class UserDatabaseContext : EntityContext<UserDatabase, EFUserDatabase>, IUserDatabaseContext
    {
        private IMasterEntities MasterEntities { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IInternalDefinedPeriodContext DefinedPeriodContext { get; }
        private IUnauthenticatedUserContext UserContext { get; }
        private IInternalLogAuditContext AuditLogger { get; }
        private IAuthorisationRequestor ExecutingUser { get; }
        private IUserDatabaseSequenceService SequenceService { get; }
        private IDateTimeProvider DateTimeProvider { get; }
        private IRestrictionXmlValidator RestrictionXmlValidator { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public UserDatabaseContext(
            IMasterEntities masterEntities, 
            IDatabaseRepository databaseRepository, 
            IInternalDefinedPeriodContext definedPeriodContext,
            IUnauthenticatedUserContext userContext,
            IInternalLogAuditContext auditLogger,
            IAuthorisationRequestor executingUser,
            IUserDatabaseSequenceService sequenceService,
            IDateTimeProvider dateTimeProvider,
            IRestrictionXmlValidator restrictionXmlValidator,
            IGlobalIdentifierLookup globalIdentifierLookup
            ) : base(masterEntities)
        {
            MasterEntities = masterEntities;
            DatabaseRepository = databaseRepository;
            DefinedPeriodContext = definedPeriodContext;
            UserContext = userContext;
            AuditLogger = auditLogger;
            DefinedPeriodContext = definedPeriodContext;
            ExecutingUser = executingUser;
            SequenceService = sequenceService;
            DateTimeProvider = dateTimeProvider;
            RestrictionXmlValidator = restrictionXmlValidator;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        public void Create(UserDatabase model)
        {
            // Validate runs first and gathers the model, database, period and restriction problems
            // into one report. ThrowIfUserNotExists must come before ThrowIfExternalUser, which
            // reads the user's licence through GetByID.
            Validate(model);
            ThrowIfUserNotExists(model.UserID);
            ThrowIfExternalUser(model);
            ThrowIfDuplicate(model);

            // A supplied sequence is kept; otherwise the row goes to the end of the user's list.
            // For example, existing sequences 1, 2 and 4 give 5, and a user with no rows gets 1.
            if (!model.Sequence.HasValue)
            {
                model.Sequence = SequenceService.GetNextSequenceForUser(model.UserID);
            }

            var userDatabaseEntity = new EFUserDatabase();

            MapModelToEntity(model, userDatabaseEntity);
            userDatabaseEntity.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();

            MasterEntities.EFUserDatabases.Add(userDatabaseEntity);

            // The audit entry is recorded after the entity is added and before SaveChanges. The
            // user and database are fetched by ID to describe the grant.
            AuditLogger.AddUserDatabaseAddedLog(UserContext.GetEntityById(UserId.From(userDatabaseEntity.UserID)), DatabaseRepository.GetByID(userDatabaseEntity.DatabaseID), ExecutingUser);

            MasterEntities.SaveChanges();
        }

        public UserDatabase FindByDatabaseIDAndUserID(int databaseID, int userID)
        {
            // SingleOrDefault gives null when the pair has no row and throws if more than one row
            // matches.
            var entity = MasterEntities.EFUserDatabases.SingleOrDefault(ud => ud.DatabaseID == databaseID && ud.UserID == userID);

            if (entity != null)
            {
                return CreateModelFromEntity(entity);
            }
            return null;
        }

        public IEnumerable<UserDatabase> FindManyByDatabaseIDAndUserIDs(int databaseID, IList<int> userIDs)
        {
            // userIDs.Contains is part of the query expression, so the filter runs in the
            // database; an empty list matches no rows.
            return CreateModelsFromEntities(MasterEntities.EFUserDatabases.Where(ud => ud.DatabaseID == databaseID && userIDs.Contains(ud.UserID)));
        }

        public UserDatabase GetByDatabaseIDAndUserID(int databaseID, int userID)
        {
            // A missing user, database or link each throws NotFoundException naming the missing
            // type, where the Find variant would return null.
            ThrowIfUserNotExists(userID);
            ThrowIfDatabaseNotExists(databaseID);

            var entity = GetEFUserDatabaseByDatabaseIDAndUserID(databaseID, userID);
            return CreateModelFromEntity(entity);
        }

        public IEnumerable<UserDatabase> FindByUserID(int userID)
        {
            ThrowIfUserNotExists(userID);
            // Passing a method group binds this to Enumerable.Select, so the Where filter runs in
            // the database and each row is mapped in memory. ToList completes the mapping before
            // returning.
            return MasterEntities.EFUserDatabases.Where(ud => ud.UserID == userID).Select(CreateModelFromEntity).ToList();
        }

        public void Update(IUserDatabaseModel model)
        {
            ThrowIfUserNotExists(model.UserID);
            ThrowIfDatabaseNotExists(model.DatabaseID);

            // A missing row throws NotFoundException, so Update can only change an existing grant.
            var entity = GetEFUserDatabaseByDatabaseIDAndUserID(model.DatabaseID, model.UserID);

            // The old restriction is captured before mapping so the audit entry can show both the
            // old and new values.
            var oldRestriction = entity.RestrictionXml;

            //Validate.
            var tempModel = new UserDatabase();
            // Validate takes the concrete UserDatabase, so the interface model is copied into a
            // temporary one only for validation. The entity is still mapped from the original
            // model.
            tempModel.CopyProperties(model);

            Validate(tempModel);
            //Validate.

            MapModelToEntity(model, entity);
            entity.ModifiedOn = DateTimeProvider.GetDateTimeUtcNow();

            AuditLogger.AddUserDatabaseRestrictionUpdatedLog(entity.User, entity.Database, oldRestriction, entity.RestrictionXml, ExecutingUser);

            MasterEntities.SaveChanges();
        }

        public void Delete(int databaseID, int userID)
        {
            // The user and database are read from the entity before Remove so the audit entry can
            // still name them.
            var entity = GetEFUserDatabaseByDatabaseIDAndUserID(databaseID, userID);
            var user = entity.User;
            var database = entity.Database;

            MasterEntities.EFUserDatabases.Remove(entity);
            
            AuditLogger.AddUserDatabaseRemovedLog(user, database, ExecutingUser);
            // Saving first means the sequence service renumbers only the user's remaining rows; it
            // saves again itself.
            MasterEntities.SaveChanges();
            //Sequence only changes if we delete and move items in the list around
            SequenceService.CompactSequencesForUser(userID);
        }

        public void CloneForUser(UserId fromUserID, UserId toUserID)
        {
            // Each of the source user's grants is copied to the target user with the same
            // database, default period, restriction, sequence and sub-database name, and a new
            // ModifiedOn.
            var fromEntities = UserContext.GetEntityById(fromUserID).UserDatabases;
            foreach (var fromEntity in fromEntities)
            {
                var toEntity = new EFUserDatabase
                {
                    UserID = toUserID.Value,
                    DatabaseID = fromEntity.DatabaseID,
                    DefaultPeriodID = fromEntity.DefaultPeriodID,
                    RestrictionXml = fromEntity.RestrictionXml,
                    Sequence = fromEntity.Sequence,
                    SubDatabaseName = fromEntity.SubDatabaseName,
                    ModifiedOn = DateTimeProvider.GetDateTimeUtcNow()
                };

                // Unlike Create, this path runs no validation, duplicate or licence checks and
                // writes no audit entry. It also calls no SaveChanges, so the rows persist only
                // when the entities are saved later.
                MasterEntities.EFUserDatabases.Add(toEntity);
            }
        }

        private void ThrowIfUserNotExists(int userID)
        {
            if (!UserContext.DoesUserExistById(userID))
            {
                throw new NotFoundException(typeof(User));
            }
        }

        private void ThrowIfDatabaseNotExists(int databaseID)
        {
            if (!DatabaseRepository.DoesDatabaseExistByID(databaseID))
            {
                throw new NotFoundException(typeof(Models.Database));
            }
        }

        private void ThrowIfDuplicate(UserDatabase model)
        {
            // Create rejects a second row for the same database and user pair.
            if (MasterEntities.EFUserDatabases.Any(ud => ud.DatabaseID == model.DatabaseID && ud.UserID == model.UserID))
            {
                throw new NotValidException(
                    "UserDatabase",
                    GetNameForReport(model, GlobalIdentifierLookup),
                    "USER_DATABASE_ALREADY_EXISTS");
            }
        }

        private void ThrowIfExternalUser(UserDatabase model)
        {
            // Only the exact licence string "External" is rejected.
            if (UserContext.GetByID(model.UserID).DorlavexLicence == "External")
            {
                throw new NotValidException(
                    "UserDatabase",
                    GetNameForReport(model, GlobalIdentifierLookup),
                    "CANNOT_GRANT_EXTERNAL_USER_ACCESS_TO_DATABASE");
            }
        }

        private void Validate(UserDatabase model)
        {
            // Messages from the model's own rules and from the checks below are collected, so one
            // NotValidException reports every problem at once.
            var messages = ValidateModel(model);

            if (!DatabaseRepository.DoesDatabaseExistByID(model.DatabaseID))
            {
                messages.Add(new Message(nameof(model.DatabaseID), "INVALID_VALUE"));
            }

            // A default period is optional, but when given it must belong to the same database as
            // the grant.
            if(model.DefaultPeriodID.HasValue)
            {
                if (!DefinedPeriodContext.DoesDefinedPeriodBelongToDatabase(model.DefaultPeriodID.Value, model.DatabaseID))
                {
                    messages.Add(new Message(nameof(model.DefaultPeriodID), "INVALID_VALUE"));
                }
            }

            // A failed parse adds INVALID_XML. A parsed restriction goes on to the restriction
            // validator, which adds its own messages.
            var parsedRestriction = RestrictionXml.TryParse(model.RestrictionXml, out var restrictionXml);

            if (!parsedRestriction)
            {
                messages.Add(new Message(nameof(model.RestrictionXml), "INVALID_XML"));
            }
            else if (restrictionXml != null) //Null = valid, but not protected
            {
                messages.AddRange(RestrictionXmlValidator.GetValidationMessages(restrictionXml));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report("UserDatabase",
                    GetNameForReport(model, GlobalIdentifierLookup),
                    messages));
            }
        }

        private EFUserDatabase GetEFUserDatabaseByDatabaseIDAndUserID(int databaseID, int userID)
        {
            // GetByDatabaseIDAndUserID, Update and Delete all use this lookup. The ?? turns a
            // missing pair into NotFoundException.
            return MasterEntities.EFUserDatabases.SingleOrDefault(ud => ud.DatabaseID == databaseID && ud.UserID == userID) ?? throw new NotFoundException(typeof(UserDatabase));
        }

        /// <summary>
        /// Takes the interface so that Update can map an IUserDatabaseModel directly. The inherited
        /// ModelToEntityPropertiesMap is passed to CopyProperties.
        /// </summary>
        internal virtual void MapModelToEntity(IUserDatabaseModel model, EFUserDatabase entity)
        {
            entity.CopyProperties(model, modelToEntityPropertiesMap: ModelToEntityPropertiesMap);
        }

        private static string GetNameForReport(UserDatabase model, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            // Builds the name from the user's global ID and the database ID; for example, a grant
            // on database 7 ends in ":Database:7".
            return $"User:{globalIdentifierLookup.ToGlobalId<UserId>(model.UserID)}:Database:{ model.DatabaseID}";
        }
    }
}
