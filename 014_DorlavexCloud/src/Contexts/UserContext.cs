/*
 * Manages cloud users: creating, reading, updating and deleting them, plus their group
 * memberships, passwords and profile pictures. Checked methods authorise against
 * AccessLevel.Administration_Users, some also letting users act on their own record. They then
 * validate, map the model onto the tracked entity, call Cloud.Entities.SaveChanges and write an
 * audit entry through Cloud.LogAudit. Methods named NoAuth, AUTH_UNCHECKED, or taking bypassAuth
 * or authoriseAction, skip the authorisation step. Username lookups go through the injected
 * IUnauthenticatedUserContext.
 */
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Images;
using Shared.Security;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Dorlavex.Cloud.Contexts
{
    public class UserContext : CloudEntityContext<Models.User, Entities.User>
    {
        internal UserContext(CloudContext cloud, IUnauthenticatedUserContext unauthenticatedUserContext) : base(cloud, cloud.Entities)
        {
            // Pairs the model's Username property name with the entity's UserName.
            ModelToEntityPropertiesMap = new Dictionary<string, string>() { { "Username", "UserName" } };
            UnauthenticatedUserContext = unauthenticatedUserContext;
        }

        private IUnauthenticatedUserContext UnauthenticatedUserContext { get; }

        public void AuthoriseCreate()
        {
            if (Cloud.IsAuthorised(AccessLevel.Administration_Users))
                return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseDelete()
        {
            if (Cloud.IsAuthorised(AccessLevel.Administration_Users))
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Administrators may read any user; anyone else only their own record, matched on the
        /// current user's entity ID.
        /// </summary>
        public void AuthoriseRead(int id)
        {
            if (Cloud.IsAuthorised(AccessLevel.Administration_Users))
                return;

            if (GetEntityByID(id).ID == Cloud.UserEntity.ID)
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Same rule as AuthoriseRead: administrators, or the user editing their own record.
        /// </summary>
        public void AuthoriseWrite(int id)
        {
            if (Cloud.IsAuthorised(AccessLevel.Administration_Users))
                return;

            if (GetEntityByID(id).ID == Cloud.UserEntity.ID)
                return;

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Requires Administration_Users and saves the new membership at once.
        /// </summary>
        public void AddToGroup(int id, int groupID)
        {
            Cloud.Authorise(AccessLevel.Administration_Users);

            var user = GetEntityByID(id);
            var group = Cloud.Groups.GetEntityByID(groupID);

            user.Groups.Add(group);
            Cloud.Entities.SaveChanges();
        }

        /// <summary>
        /// Skips AuthoriseCreate but still validates, maps, saves and audits through PerformCreate.
        /// </summary>
        [Obsolete("WARNING: Only use this method if you are sure!")]
        public void AUTH_UNCHECKED_Create(Models.User model)
        {
            PerformCreate(model);
        }

        public void Create(Models.User model)
        {
            AuthoriseCreate();
            PerformCreate(model);
        }

        /// <summary>
        /// Users may not delete their own account, which is rejected with an INVALID_VALUE message
        /// on "User". The audit entry is built after saving, from the removed entity still held in
        /// memory.
        /// </summary>
        public void Delete(int id)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);
            if (entity.ID == Cloud.UserEntity.ID)
                throw new NotValidException(new Report("User", entity.ID.ToString(), new List<Message>() { new Message("User", MessageType.INVALID_VALUE) }));

            Cloud.Entities.Users.Remove(entity);
            Cloud.Entities.SaveChanges();

            CreateAuditLog("Deleted", CreateModelFromEntity(entity));
        }

        /// <summary>
        /// Guarded by AuthoriseDelete, so only administrators can strip a user of every group.
        /// </summary>
        public void DeleteAllGroups(int id)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);
            entity.Groups.Clear();
            Cloud.Entities.SaveChanges();
        }

        public void DeleteFromGroup(int id, int groupID)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);
            var group = Cloud.Groups.GetEntityByID(groupID);

            entity.Groups.Remove(group);
            Cloud.Entities.SaveChanges();
        }

        /// <summary>
        /// Returns only the Results of one page built from a default PageRequest.
        /// </summary>
        public IEnumerable<Models.User> GetAll(string search = null)
        {
            var page = new PageRequest();
            return GetAll(page, search).Results;
        }

        public PageResponse<Models.User> GetAll(PageRequest request, string search = null)
        {
            Cloud.Authorise(AccessLevel.Administration_Users);

            IQueryable<Entities.User> users = Cloud.Entities.Users;

            // Null or whitespace search means no filter. Otherwise it matches, case-insensitively,
            // a substring of either UserName or Name.
            if (!string.IsNullOrWhiteSpace(search)) users = users.Where(u => u.UserName.ToLower().Contains(search.ToLower()) || u.Name.ToLower().Contains(search.ToLower()));

            // Query applies the paging and reports totalEntities, which becomes the PageResponse
            // total.
            List<Entities.User> entities = Query(out int totalEntities, users, request).ToList();
            return new PageResponse<Models.User>(CreateModelsFromEntities(entities), totalEntities);
        }

        public IEnumerable<Models.User> GetAllForProfile(int profileID)
        {
            // Users with no profile are excluded because of the HasValue check.
            IQueryable<Entities.User> users = Cloud.Entities.Users.Where(u => u.ProfileID.HasValue && u.ProfileID.Value == profileID);
            return CreateModelsFromEntities(users);
        }

        /// <summary>
        /// Passing authoriseAction false returns the user without any access check.
        /// </summary>
        public Models.User GetByID(int id, bool authoriseAction = true)
        {
            if (authoriseAction)
                AuthoriseRead(id);

            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public Models.User GetByUsername(string username)
        {
            // If no user has that name, NotFoundException is thrown before any authorisation
            // runs.
            var entity = UnauthenticatedUserContext.FindEntityByUsername(username);
            if (entity == null)
                throw new NotFoundException(typeof(Models.User), username);
            AuthoriseRead(entity.ID);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Returns null when no user has that name, instead of throwing, and performs no
        /// authorisation.
        /// </summary>
        public  Models.User NoAuth_FindByUsername(string username)
        {
            var entity = UnauthenticatedUserContext.FindEntityByUsername(username);

            if (entity != null)
                return CreateModelFromEntity(entity);
            return null;
        }

        public List<int> GetGroupIDs(int id)
        {
            Cloud.Authorise(AccessLevel.Administration_Users);

            return GetEntityByID(id).Groups.Select(g => g.ID).ToList();
        }

        public byte[] GetProfilePicture(int id)
        {
            AuthoriseRead(id);

            var entity = GetEntityByID(id);
            // Draws an SVG initials image from Name, falling back to UserName when Name is blank
            // or whitespace.
            return GenerateUserInitialsImage.AsSvg(string.IsNullOrWhiteSpace(entity.Name) ? entity.UserName : entity.Name);
        }

        /// <summary>
        /// Validation runs before the entity is loaded and mapped, so an invalid model leaves the
        /// entity untouched. The audit entry records the model as passed in.
        /// </summary>
        public void Update(Models.User model, bool bypassAuth = false)
        {
            if (!bypassAuth)
            {
                AuthoriseWrite(model.ID);
            }
            Validate(model);

            Entities.User entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);

            Cloud.Entities.SaveChanges();

            CreateAuditLog("Updated", model);
        }

        private void PerformCreate(Models.User model)
        {
            Validate(model);

            Entities.User entity = new Entities.User();
            MapModelToEntity(model, entity);
            Cloud.Entities.Users.Add(entity);
            Cloud.Entities.SaveChanges();
            // The ID is read back after SaveChanges so the caller's model and the audit entry
            // carry the saved record's ID.
            model.ID = entity.ID;

            CreateAuditLog("Created", model);
        }

        /// <summary>
        /// Performs no authorisation; it resolves the user by name, then loads the tracked entity
        /// by that ID to set LastLogin.
        /// </summary>
        public void SetLastLogin(string username, DateTime lastLogin)
        {
            var userModel = NoAuth_FindByUsername(username);
            var user = GetEntityByID(userModel.ID);

            user.LastLogin = lastLogin;
            Cloud.Entities.SaveChanges();
        }

        /// <summary>
        /// DefaultState resets membership first, removing all groups or adding every group, and any
        /// other state keeps the current ones. The listed changes are then applied, adds before
        /// removes, with one SaveChanges at the end. Example: DefaultState Added with a single
        /// change {ID 5, Removed} leaves the user in every group except 5.
        /// </summary>
        public void ProcessGroupMembershipChangeSet(int id, ChangeSet<int, Membership> changeSet)
        {
            Cloud.Authorise(AccessLevel.Administration_Users);

            switch (changeSet.DefaultState)
            {
                case Membership.Removed:
                    RemoveUserFromAllGroups(id);
                    break;

                case Membership.Added:
                    AddUserToAllGroups(id);
                    break;
            }

            var addChanges = changeSet.Changes.Where(change => change.State == Membership.Added).Select(change => change.ID);
            var removeChanges = changeSet.Changes.Where(change => change.State == Membership.Removed).Select(change => change.ID);

            AddUserToGroups(id, addChanges);
            RemoveUserFromGroups(id, removeChanges);

            Cloud.Entities.SaveChanges();
        }

        private void AddUserToAllGroups(int userId)
        {
            GetEntityByID(userId).Groups
                .AddMany(Cloud.Entities.Groups);
        }

        private void RemoveUserFromAllGroups(int userId)
        {
            GetEntityByID(userId).Groups
                .Clear();
        }

        private void AddUserToGroups(int userId, IEnumerable<int> groupIds)
        {
            GetEntityByID(userId).Groups
                .AddMany(groupIds.Select(groupId => Cloud.Groups.GetEntityByID(groupId)));
        }

        /// <summary>
        /// Each ID is resolved through Cloud.Groups.GetEntityByID before being removed from the
        /// user's Groups collection.
        /// </summary>
        private void RemoveUserFromGroups(int userId, IEnumerable<int> groupIds)
        {
            var entity = GetEntityByID(userId);

            groupIds.Select(groupId => Cloud.Groups.GetEntityByID(groupId))
                .ForEach(group => entity.Groups.Remove(group));
        }

        /// <summary>
        /// Administrators or the user themself may set the password; SetPasswordNoAuth skips this
        /// check.
        /// </summary>
        public void SetPassword(int id, string password)
        {
            AuthoriseWrite(id);
            SetPasswordHash(id, password);
        }

        public void SetPasswordNoAuth(int id, string password)
        {
            SetPasswordHash(id, password);
        }

        /// <summary>
        /// Writes a multi-line USER audit entry with ID, username and name. The SSO flag is left
        /// out only for "Deleted" entries.
        /// </summary>
        private void CreateAuditLog(string type, Models.User model)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine($"User {type}:");

            stringBuilder.AppendLine($"ID: {model.ID}");
            stringBuilder.AppendLine($"Username: {model.Username}");
            stringBuilder.AppendLine($"Name: {model.Name}");

            if (type != "Deleted")
            {
                stringBuilder.AppendLine($"Is SSO Authenticated: {model.IsSSOAuthenticated}");
            }

            Cloud.LogAudit(stringBuilder.ToString(), AuditType.USER);
        }

        /// <summary>
        /// Hashes the password with the PBKDF2-SHA256 hasher, whose factory is given
        /// Cloud.SqlConnection. It stores hash, salt and scheme name on the user, then saves. The
        /// PASSWORD audit entry lists ID, username and name, never the password.
        /// </summary>
        private void SetPasswordHash(int id, string password)
        {
            var user = GetEntityByID(id);
            var (hash, salt) = new CredentialHasherFactory(Cloud.SqlConnection)
                .GetHasher(CredentialScheme.Pbkdf2Sha256)
                .Hash(password);

            user.HashedPassword = hash;
            user.Salt = salt;
            user.HashScheme = CredentialScheme.Pbkdf2Sha256.ToString();

            Cloud.Entities.SaveChanges();
            Cloud.LogAudit($"Password Updated:{Environment.NewLine}ID: {id}; {Environment.NewLine}Username: {user.UserName}; {Environment.NewLine}Name: {user.Name};", AuditType.PASSWORD);
        }

        /// <summary>
        /// Collects every problem before throwing a single NotValidException. Name is required
        /// unless the user is SSO-authenticated, and a given ProfileID must exist. Username and
        /// Email must be unique ignoring case, excluding the record with the model's own ID, so
        /// updating a user with an unchanged name passes. Creating "alice" when "Alice" exists adds
        /// NOT_UNIQUE on Username.
        /// </summary>
        private void Validate(Models.User model)
        {
            var messages = ValidateModel(model);

            if (!model.IsSSOAuthenticated && string.IsNullOrWhiteSpace(model.Name)) messages.Add(new Message("Name", MessageType.REQUIRED_PROPERTY));
            if (model.ProfileID.HasValue)
            {
                var profile = Cloud.Profiles.FindEntityByID(model.ProfileID);
                if (profile == null) messages.Add(new Message("ProfileID", MessageType.INVALID_VALUE));
            }

            if (!string.IsNullOrWhiteSpace(model.Username))
            {
                var usernameExists = Cloud.Entities.Users.Any(u => u.ID != model.ID && u.UserName.ToLower() == model.Username.ToLower());

                if (usernameExists) messages.Add(new Message("Username", MessageType.NOT_UNIQUE));
            }

            if (!string.IsNullOrWhiteSpace(model.Email))
            {
                var emailExists = Cloud.Entities.Users.Any(u => u.ID != model.ID && u.Email.ToLower() == model.Email.ToLower());

                if (emailExists) messages.Add(new Message("Email", MessageType.NOT_UNIQUE));
            }

            if (messages.Any()) throw new NotValidException(new Report("User", model.ID.ToString(), messages));
        }
    }
}
