using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Dorlavex.Cloud.Models;

using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts
{
    /// <inheritdoc />
    public class ProfileContext : CloudEntityContext<Profile, Entities.Profile>
    {
        /// <inheritdoc />
        public ProfileContext(CloudContext cloud)
            : base(cloud, cloud.Entities)
        {
        }

        /// <summary>
        /// Authorises the current member for the create action.
        /// Throws an exception if not authorised.
        /// </summary>
        public void AuthoriseCreate()
        {
            // Create, read, write and delete all check the same permission name, so granting it
            // grants all four.
            if (Cloud.IsAuthorised("Administration_Profiles"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Authorises the current member for the delete action.
        /// Throws an exception if not authorised.
        /// </summary>
        public void AuthoriseDelete()
        {
            if (Cloud.IsAuthorised("Administration_Profiles"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Authorises the current member for the read action.
        /// Throws an exception if not authorised.
        /// </summary>
        public void AuthoriseRead()
        {
            if (Cloud.IsAuthorised("Administration_Profiles"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Authorises the current member for the write action.
        /// Throws an exception if not authorised.
        /// </summary>
        public void AuthoriseWrite()
        {
            if (Cloud.IsAuthorised("Administration_Profiles"))
            {
                return;
            }

            throw new NotAuthorisedException();
        }

        /// <summary>
        /// Creates a new profile.
        /// </summary>
        /// <param name="model">The profile to be created.</param>
        public void Create(Profile model)
        {
            AuthoriseCreate();

            Validate(model);

            var entity = new Entities.Profile();
            MapModelToEntity(model, entity);
            Cloud.Entities.Profiles.Add(entity);
            // SaveChanges must run before the ID is copied back, because the entity only receives
            // its generated ID once saved.
            Cloud.Entities.SaveChanges();

            model.ID = entity.ID;

            // The audit entry is written only after the save succeeds, so a failed save leaves no
            // log.
            CreateAuditLog("Created", model);
        }

        /// <summary>
        /// Deletes a profile.
        /// </summary>
        /// <param name="id">The ID of the profile to be deleted.</param>
        public void Delete(int id)
        {
            AuthoriseDelete();

            var entity = GetEntityByID(id);

            Cloud.Entities.Profiles.Remove(entity);
            Cloud.Entities.SaveChanges();

            // The model is built from the entity already removed, which still holds its loaded
            // values in memory.
            CreateAuditLog("Deleted", CreateModelFromEntity(entity));
        }

        /// <summary>
        /// Gets all profiles.
        /// </summary>
        /// <returns>All profiles.</returns>
        public IEnumerable<Profile> GetAll()
        {
            // A default request is used; how many rows come back depends on the paging defaults of
            // PageRequest.
            var request = new PageRequest();

            return GetAll(request).Results;
        }

        /// <summary>
        /// Gets all profiles.
        /// </summary>
        /// <returns>All profiles.</returns>
        public PageResponse<Profile> GetAll(PageRequest request)
        {
            // This overload checks the permission through Cloud.Authorise directly rather than
            // through AuthoriseRead.
            Cloud.Authorise("Administration_Profiles");

            var totalItems = 0;
            var entities = Query(out totalItems, null, request).ToList();

            return new PageResponse<Profile>(CreateModelsFromEntities(entities), totalItems);
        }

        /// <summary>
        /// Gets all non-user profiles
        /// </summary>
        /// <param name="authoriseAction">Indicated if authorisation is verified.</param>
        /// <returns>All non-user profiles</returns>
        public IEnumerable<Profile> GetAllNonUserProfiles(bool authoriseAction = true)
        {
            var request = new PageRequest();

            return GetAllNonUserProfiles(request, authoriseAction).Results;
        }

        /// <summary>
        /// Gets all non-user profiles
        /// </summary>
        /// <param name="authoriseAction">Indicated if authorisation is verified.</param>
        /// <returns>All non-user profiles</returns>
        public PageResponse<Profile> GetAllNonUserProfiles(PageRequest request, bool authoriseAction = true)
        {
            if (authoriseAction)
            {
                AuthoriseRead();
            }

            // User profiles are filtered out before paging, so the total count covers non-user
            // profiles only.
            var profiles = Cloud.Entities.Profiles.Where(p => !p.IsUserProfile);
            var entities = Query(out var totalItems, profiles, request);

            return new PageResponse<Profile>(CreateModelsFromEntities(entities), totalItems);
        }

        /// <summary>
        /// Gets a profile by its ID.
        /// </summary>
        /// <param name="id">The ID of the profile to return.</param>
        /// <param name="authoriseAction">Indicated if authorisation is verified.</param>
        /// <returns>The profile with the specified ID.</returns>
        public Profile GetByID(int id, bool authoriseAction = true)
        {
            if (authoriseAction)
            {
                AuthoriseRead();
            }

            var entity = GetEntityByID(id);

            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Gets a profile by its name.
        /// </summary>
        /// <param name="name">The name of the profile to return.</param>
        /// <returns>The profile with the specified name.</returns>
        public Profile GetByName(string name)
        {
            // The read permission is checked, as in GetByID.
            AuthoriseRead();

            var entity = GetEntityByName(name);

            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// The the value of a particular profile setting.
        /// </summary>
        /// <param name="id">The profile ID.</param>
        /// <param name="name">The setting name.</param>
        /// <param name="value">The setting value.</param>
        public void SetSetting(int id, string name, bool value)
        {
            AuthoriseWrite();

            // The setting is updated if it exists for this profile and name, and created
            // otherwise; the profile ID itself is not checked here.
            var setting = Cloud.ProfileSettings.FindByNameForProfile(id, name);
            if (setting == null)
            {
                setting = new ProfileSetting
                {
                    ProfileID = id,
                    Name = name,
                    Value = value
                };
                Cloud.ProfileSettings.Create(setting);
            }
            else
            {
                setting.Value = value;
                Cloud.ProfileSettings.Update(setting);
            }
        }

        /// <summary>
        /// Updates a profile.
        /// </summary>
        /// <param name="model">The profile to be updated.</param>
        public void Update(Profile model)
        {
            AuthoriseWrite();

            Validate(model);

            // A profile that does not exist is expected to surface from GetEntityByID rather than
            // being created.
            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();

            CreateAuditLog("Updated", model);
        }

        /// <summary>
        /// Finds a profile entity by its name.
        /// </summary>
        /// <param name="name">The name of the profile to find.</param>
        /// <returns>The profile entity with the specified name.</returns>
        internal Entities.Profile FindEntityByName(string name)
        {
            // Matching ignores case; SingleOrDefault throws if more than one profile shares the
            // name under that comparison.
            return Cloud.Entities.Profiles.SingleOrDefault(p => p.Name.ToLower() == name.ToLower());
        }

        /// <summary>
        /// Gets a profile entity by its name.
        /// </summary>
        /// <param name="name">The name of the profile to return.</param>
        /// <returns>The profile entity with the specified name.</returns>
        internal Entities.Profile GetEntityByName(string name)
        {
            var entity = FindEntityByName(name);
            if (entity == null)
            {
                throw new NotFoundException(typeof(Profile));
            }

            return entity;
        }

        /// <summary>
        /// Creates an audit log for a profile action.
        /// </summary>
        private void CreateAuditLog(string type, Profile model)
        {
            var message = new StringBuilder();
            message.AppendLine("Profile " + type + ":");
            message.AppendLine(string.Format("ID: {0}", model.ID));
            message.AppendLine("Name: " + model.Name);

            Cloud.LogAudit(message.ToString(), "PROFILE");
        }

        /// <summary>
        /// Validates a profile model.
        /// Throws an exception if the profile is not valid.
        /// </summary>
        private void Validate(Profile model)
        {
            var messages = new List<Message>();
            messages.AddRange(ValidateModel(model));

            // The uniqueness check is skipped for a blank name, leaving that case to
            // ValidateModel.
            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                // The profile's own ID is excluded so an update that keeps the same name passes;
                // the match ignores case, so "Admin" and "admin" clash.
                if (Cloud.Entities.Profiles.Any(p => p.ID != model.ID && p.Name.ToLower() == model.Name.ToLower()))
                {
                    messages.Add(new Message(nameof(Profile.Name), "NOT_UNIQUE"));
                }
            }

            // All messages are collected first, so one exception reports every problem together.
            if (messages.Any())
            {
                throw new NotValidException(new Report("Profile", model.ID.ToString(), messages));
            }
        }
    }
}
