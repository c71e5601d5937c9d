/*
 * Manages user groups: permission checks, create, update, delete, paged listing and membership
 * edits against the shared entity store, with an audit entry after each create, update and delete.
 * Most public operations first call an Authorise method, which throws NotAuthorisedException
 * unless the caller holds Administration_Groups. GetAllForCurrentUser, GetByName and
 * FindEntityByID skip that check, and GetByID skips it when asked to. Create and Update run
 * Validate before touching the store, so a case-insensitive name clash stops the write. Private
 * helpers change membership on the tracked group entity, and ProcessGroupMembershipChangeSet saves
 * those changes with one SaveChanges at its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorlavex.Cloud.Models;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts
{
    public class GroupContext : CloudEntityContext<Group, Entities.Group>
    {
        public GroupContext(CloudContext cloud)
            : base(cloud, cloud.Entities)
        {
        }

        /// <summary>
        /// All four Authorise methods check the same Administration_Groups permission, so create,
        /// read, write and delete access are not separated here.
        /// </summary>
        public void AuthoriseCreate()
        {
            if (Cloud.IsAuthorised("Administration_Groups"))
                return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseDelete()
        {
            if (Cloud.IsAuthorised("Administration_Groups"))
                return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseRead()
        {
            if (Cloud.IsAuthorised("Administration_Groups"))
                return;

            throw new NotAuthorisedException();
        }

        public void AuthoriseWrite()
        {
            if (Cloud.IsAuthorised("Administration_Groups"))
                return;

            throw new NotAuthorisedException();
        }

        public void Create(Group model)
        {
            AuthoriseCreate();
            // Validation runs before the entity is built, so a failed check leaves the store
            // untouched.
            Validate(model);

            var entity = new Entities.Group();
            MapModelToEntity(model, entity);
            Cloud.Entities.Groups.Add(entity);
            Cloud.Entities.SaveChanges();
            // The key is copied back only after SaveChanges, so the caller and the audit entry see
            // the stored ID.
            model.ID = entity.ID;

            CreateAuditLog("Created", model);
        }

        public void Delete(int id)
        {
            AuthoriseDelete();
            var entity = GetEntityByID(id);
            Cloud.Entities.Groups.Remove(entity);
            Cloud.Entities.SaveChanges();

            // The audit text is built from the removed entity, which still holds its ID and Name
            // after saving.
            CreateAuditLog("Deleted", CreateModelFromEntity(entity));
        }

        public IEnumerable<Group> GetAll()
        {
            var request = new PageRequest();
            return GetAll(request).Results;
        }

        public PageResponse<Group> GetAll(PageRequest request)
        {
            AuthoriseRead();
            var entities = Query(out int count, null, request).ToList();
            return new PageResponse<Group>(CreateModelsFromEntities(entities), count);
        }

        public IEnumerable<Group> GetAllForCurrentUser()
        {
            var request = new PageRequest();
            return GetAllForCurrentUser(request).Results;
        }

        public PageResponse<Group> GetAllForCurrentUser(PageRequest request)
        {
            // Holders of Administration_Organisations see every group, and others see only groups
            // they belong to. No Authorise call is made here, so any user can list their own
            // groups.
            var groups = Cloud.Entities.Groups.AsQueryable();
            if (!Cloud.IsAuthorised("Administration_Organisations"))
            {
                // The user's group IDs are loaded into a list first, so the filter below compares
                // against plain integers. For example, a user in groups 2 and 5 gets only those
                // two rows.
                var userGroupIDs = Cloud.UserEntity.Groups.Select(g => g.ID).ToList();
                groups = groups.Where(g => userGroupIDs.Contains(g.ID));
            }

            var entities = Query(out int count, groups, request);
            return new PageResponse<Group>(CreateModelsFromEntities(entities), count);
        }

        public Group GetByID(int id, bool authoriseAction = true)
        {
            if (authoriseAction)
            {
                AuthoriseRead();
            }
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public IEnumerable<int> GetUserIDs(int id)
        {
            AuthoriseRead();
            var entity = GetEntityByID(id);
            return entity.Users.Select(u => u.ID).ToList();
        }

        public void ProcessGroupMembershipChangeSet(int id, ChangeSet<int, Membership> changeSet)
        {
            AuthoriseWrite();

            // The default state is applied first as a baseline: Removed empties the group, Added
            // adds every user, and any other value keeps the current members. Example: default
            // Removed with changes {4 Added, 7 Removed} leaves the group holding only user 4.
            switch (changeSet.DefaultState)
            {
                case Membership.Removed:
                    RemoveAllUsersFromGroup(id);
                    break;
                case Membership.Added:
                    AddAllUsersToGroup(id);
                    break;
            }
            var addUserIDs = changeSet.Changes.Where(change => change.State == Membership.Added).Select(change => change.ID);
            var removeUserIDs = changeSet.Changes.Where(change => change.State == Membership.Removed).Select(change => change.ID);
            // Adds run before removes, so an ID listed as both Added and Removed ends up removed.
            AddSpecificUsersToGroup(id, addUserIDs);
            RemoveSpecificUsersFromGroup(id, removeUserIDs);

            // The helpers only change the tracked entity, and nothing is stored until this single
            // SaveChanges, so all membership changes are stored together.
            Cloud.Entities.SaveChanges();
        }

        private void AddAllUsersToGroup(int id)
        {
            var entity = GetEntityByID(id);
            // Every row of the Users set is handed to AddMany.
            entity.Users.AddMany(Cloud.Entities.Users);
        }

        private void RemoveAllUsersFromGroup(int id)
        {
            var entity = GetEntityByID(id);
            entity.Users.Clear();
        }

        private void AddSpecificUsersToGroup(int id, IEnumerable<int> userIDs)
        {
            var entity = GetEntityByID(id);
            entity.Users.AddMany(userIDs.Select(userID => Cloud.Users.GetEntityByID(userID)));
        }

        private void RemoveSpecificUsersFromGroup(int id, IEnumerable<int> userIDs)
        {
            var entity = GetEntityByID(id);
            userIDs.Select(userID => Cloud.Users.GetEntityByID(userID)).ForEach(user => entity.Users.Remove(user));
        }

        /// <summary>
        /// This method makes no Authorise call, and it throws NotFoundException through
        /// GetEntityByName when no name matches.
        /// </summary>
        public Group GetByName(string name)
        {
            var entity = GetEntityByName(name);
            return CreateModelFromEntity(entity);
        }

        public void Update(Group model)
        {
            AuthoriseWrite();
            Validate(model);

            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();

            CreateAuditLog("Updated", model);
        }

        public Entities.Group FindEntityByID(int? id)
        {
            return Cloud.Entities.Groups.SingleOrDefault(g => g.ID == id);
        }

        internal Entities.Group FindEntityByName(string name)
        {
            // Matching ignores case. SingleOrDefault returns null when nothing matches and throws
            // if more than one row matches, which Validate's uniqueness rule keeps from happening
            // for groups saved through this class.
            return Cloud.Entities.Groups.SingleOrDefault(g => g.Name.ToLower() == name.ToLower());
        }

        internal Entities.Group GetEntityByName(string name)
        {
            var entity = FindEntityByName(name);
            if (entity == null)
                throw new NotFoundException(typeof(Group));
            return entity;
        }

        private void CreateAuditLog(string type, Group model)
        {
            var sb = new StringBuilder();
            // The entry has three lines (heading, ID and Name) and is logged under component
            // GROUP.
            sb.AppendLine($"Group {type}:");
            sb.AppendLine($"ID: {model.ID}");
            sb.AppendLine($"Name: {model.Name}");
            Cloud.LogAudit(sb.ToString(), "GROUP");
        }

        private void Validate(Group model)
        {
            var messages = ValidateModel(model);

            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                // Uniqueness ignores case and the group's own row. With 'Sales' stored as ID 3, a
                // model named 'SALES' with ID 5 fails with NOT_UNIQUE, while a model with ID 3 (an
                // update of itself) passes. Blank names skip this check.
                if (Cloud.Entities.Groups.Any(g => g.ID != model.ID && g.Name.ToLower() == model.Name.ToLower()))
                    messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }

            // All messages are collected first and raised in one NotValidException report keyed by
            // the model ID.
            if (messages.Any())
                throw new NotValidException(new Report(nameof(Group), model.ID.ToString(), messages));
        }
    }
}
