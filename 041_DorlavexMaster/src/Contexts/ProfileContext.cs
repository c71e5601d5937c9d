/*
 * Manages profiles in the master entity store. Create, Update and both delete paths run the
 * "Administration_Profiles" authorisation first, and Validate keeps names unique regardless of
 * case. Delete and Update reject system profiles. Delete detaches linked users before removing the
 * row and reloads the tracked entries if the save fails. CloneForUser, CloneUserSpecificProfile
 * and DeleteForUser only change tracked entities, leaving SaveChanges to the caller.
 */
namespace Dorlavex.Master.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.Master.Models;
    using Shared.Exceptions;
    using Shared.Helpers;
    using Shared.Logging.Logger.ApplicationErrors;
    using Shared.Validation;

    /// <summary>
    /// Class dealing with the profile entity.<br />
    /// Profile is effectively a collection of settings used to control what parts of the app a user can access. However, very few profile settings relate to security. One or more users can link one profile.
    /// </summary>
    public class ProfileContext : MasterEntityContext<Profile, Entities.Profile>, IUserPurgeable, IProfileContext
    {
        /// <summary>
        /// The base class receives the master entity set and the authorisation requestor; the error
        /// logger is only used by the bulk Delete.
        /// </summary>
        public ProfileContext(MasterContext master,  Dorlavex.SharedModels.IAuthorisationRequestor authorisationUser, IApplicationErrorLogger applicationErrorLogger)
            : base(master, master.MasterEntities, authorisationUser)
        {
            ApplicationErrorLogger = applicationErrorLogger;
        }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        #region Create

        public void Create(Profile model)
        {
            // Authorisation runs before validation and before any database access.
            Master.Authorise("Administration_Profiles");

            Validate(model);

            var entity = new Entities.Profile();
            this.MapModelToEntity(model, entity);

            Master.MasterEntities.Profiles.Add(entity);
            Master.MasterEntities.SaveChanges();

            // The key is copied back only after SaveChanges has assigned it, so the caller's model
            // gets the stored ID.
            model.ID = entity.ID;
        }

        #endregion

        #region Delete

        public void Delete(int id)
        {
            Master.Authorise("Administration_Profiles");

            var entity = this.GetEntityByID(id);
            // The flag is read from the stored entity, so a model cannot bypass the check.
            if (entity.IsSystemProfile)
            {
                var messages = new List<Message> { new Message("SYSTEM_PROFILES_CANNOT_BE_UPDATED_OR_DELETED") };
                throw new NotValidException(new Report(nameof(Profile), id.ToString(), messages));
            }

            //the user link is optional
            var users = entity.Users.ToList();
            // The users were copied to a list so the set stays fixed while each reference is
            // cleared; those users remain, now without a profile, and the same list is reused for
            // reloading on failure.
            foreach (var user in users)
            {
                user.Profile = null;
            }

            Master.MasterEntities.Profiles.Remove(entity);
            try
            {
                Master.MasterEntities.SaveChanges();
            }
            catch
            {
                // Put the tracked profile and its users back so later saves on this context are not affected.
                Master.MasterEntities.WrappedEntry(entity).Reload();
                foreach (var user in users)
                {
                    Master.MasterEntities.WrappedEntry(user).Reload();
                }
                // A bare throw rethrows the original exception with its stack after the tracked
                // state is restored.
                throw;
            }
        }

        /// <summary>
        /// Delete Profiles, processing errors are thrown together as a bulk operation report.
        /// </summary>
        /// <param name="ids">Profile IDs</param>
        public void Delete(List<int> ids)
        {
            // Each id is deleted and saved on its own, so one failure does not stop the rest and
            // earlier successes stay committed. For ids [1, 2, 3] where 2 is a system profile,
            // PassCount is 2, FailCount is 1 and one report is thrown.
            var report = new BulkOperationException();
            var passCount = 0;
            var failCount = 0;

            foreach (var id in ids)
            {
                try
                {
                    Delete(id);
                    passCount++;
                }
                catch (Exception ex)
                {
                    // SharedException failures such as validation errors go only into the report;
                    // any other exception is also logged.
                    if (!(ex is Shared.Exceptions.SharedException))
                        this.ApplicationErrorLogger.LogException(ex, "EXCEPTION");
                    // The identifier is the profile name, or the id text if the profile cannot be
                    // found.
                    report.Add(ex, nameof(Profile), id.ToString(), GetEntityIdentifier(id));

                    failCount++;
                }
            }
            report.PassCount = passCount;
            report.FailCount = failCount;

            // Nothing is thrown when every id succeeded, including for an empty list.
            if (report.Reports.Any())
                throw report;
        }
        #endregion

        #region Read

        public IEnumerable<Profile> GetAll()
        {
            // Builds a default PageRequest and returns only the results, discarding the total
            // count.
            var request = new PageRequest();
            return this.GetAll(request).Results;
        }

        public PageResponse<Profile> GetAll(PageRequest request)
        {
            Master.Authorise("Administration_Profiles");

            int count;

            // Null is passed as the source query, where GetAllNonUserProfiles passes a filtered
            // one.
            var queryResults = this.Query(out count, null, request).ToList();
            return new PageResponse<Profile>(CreateModelsFromEntities(queryResults), count);
        }

        public IEnumerable<Profile> GetAllNonUserProfiles()
        {
            var request = new PageRequest();
            return this.GetAllNonUserProfiles(request).Results;
        }

        public PageResponse<Profile> GetAllNonUserProfiles(PageRequest request)
        {
            Master.Authorise("Administration_Profiles");

            // Excludes the per-user profiles created by CloneUserSpecificProfile.
            var query = this.Master.MasterEntities.Profiles.Where(p => !p.IsUserProfile);
            int count;
            var queryResults = this.Query(out count, query, request).ToList();
            return new PageResponse<Profile>(CreateModelsFromEntities(queryResults), count);
        }

        /// <summary>
        /// Unlike the list methods, no authorisation check is made here.
        /// </summary>
        public Profile? GetByID(int id)
        {
            var entity = this.GetEntityByID(id);
            return this.CreateModelFromEntity(entity);
        }

        public Profile? GetByName(string name)
        {
            // GetEntityByName throws NotFoundException when nothing matches, so a missing name
            // does not yield null.
            var entity = this.GetEntityByName(name);

            return this.CreateModelFromEntity(entity);
        }

        /// <summary>
        /// A viewer cannot create sessions and cannot use trials.<br />
        /// This essentially makes the viewer read only, at least in terms of the analytical results: they cannot perform queries.
        /// </summary>
        /// <returns>The viewer profile.</returns>
        public Profile? GetViewerProfile()
        {
            // The name lookup ignores case, so a profile stored as "viewer" also matches.
            return GetByName("Viewer");
        }
        /// <summary>
        /// Same case-insensitive name lookup; throws NotFoundException if no "External" profile
        /// exists.
        /// </summary>
        public Profile? GetExternalProfile()
        {
            return GetByName("External");
        }

        #endregion

        #region Purge
        void IUserPurgeable.PurgeForUser(Entities.EFUser user)
        {
            // Only a user-specific profile is removed; nothing is saved here.
            this.DeleteForUser(user);
        }

        #endregion
        #region Update

        public void Update(Profile model)
        {
            Master.Authorise("Administration_Profiles");

            Validate(model);

            var entity = this.GetEntityByID(model.ID);
            if (entity.IsSystemProfile)
            {
                var messages = new List<Message> { new Message("SYSTEM_PROFILES_CANNOT_BE_UPDATED_OR_DELETED") };
                throw new NotValidException(new Report(nameof(Profile), entity.ID.ToString(), messages));
            }

            // Mapping happens only after validation and the system profile check have passed.
            this.MapModelToEntity(model, entity);

            Master.MasterEntities.SaveChanges();
        }

        /// <summary>
        /// A shared profile is reassigned by reference, while a user-specific one is copied so the
        /// two users do not share it. A null source profile leaves the target with a null profile.
        /// Nothing is saved here.
        /// </summary>
        internal void CloneForUser(int fromUserID, int toUserID)
        {
            var fromUserEntity = Master.Users.GetEntityByID(fromUserID);
            var toUserEntity = Master.Users.GetEntityByID(toUserID);

            if (fromUserEntity.Profile != null && fromUserEntity.Profile.IsUserProfile)
            {
                CloneUserSpecificProfile(fromUserEntity, toUserEntity);
            }
            else
            {
                toUserEntity.Profile = fromUserEntity.Profile;                
            }
        }

        internal void CloneUserSpecificProfile(Entities.EFUser fromUserEntity, Entities.EFUser toUserEntity)
        {
            // The copy is named after the target username and marked as a user profile.
            var clonedUserProfileEntity = new Entities.Profile
            {
                IsUserProfile = true,
                Name = toUserEntity.Username
            };

            toUserEntity.Profile = clonedUserProfileEntity;

            // New setting entities are created with the same name and value, so later edits to the
            // copy leave the source settings untouched.
            foreach (var profileSetting in fromUserEntity.Profile.ProfileSettings)
            {
                var clonedSetting = new Entities.ProfileSetting
                {
                    Name = profileSetting.Name,
                    Profile = clonedUserProfileEntity,
                    Value = profileSetting.Value
                };
                clonedUserProfileEntity.ProfileSettings.Add(clonedSetting);
            }
        }

        internal void DeleteForUser(Entities.EFUser userEntity)
        {
            // A null or shared profile is left alone, since other users may still link to a shared
            // one.
            if (userEntity.Profile != null && userEntity.Profile.IsUserProfile)
            {
                Master.MasterEntities.Profiles.Remove(userEntity.Profile);
            }
        }

        #endregion

        #region Helpers

        public Entities.Profile? FindEntityById(int? id)
        {
            // SingleOrDefault returns null when no profile has the ID.
            return this.Master.MasterEntities.Profiles.SingleOrDefault(p => p.ID == (id));
        }

        internal Entities.Profile? FindEntityByName(string name)
        {
            // Both sides are lowered for a case-insensitive match; SingleOrDefault throws if
            // several profiles match, which Validate's uniqueness rule prevents for saved names.
            return this.Master.MasterEntities.Profiles.SingleOrDefault(p => p.Name.ToLower() == name.ToLower());
        }

        internal Entities.Profile GetEntityByName(string name)
        {
            var entity = this.FindEntityByName(name);
            if (entity == null)
            {
                throw new NotFoundException(typeof(Profile));
            }

            return entity;
        }

        private string GetEntityIdentifier(int id)
        {
            // If the profile has gone, for example id 42, the text "42" is returned instead.
            var entity = this.FindEntityByID(id);
            return entity != null ? entity.Name : id.ToString();
        }

        private void Validate(Profile model)
        {
            var messages = ValidateModel(model);

            // The model's own ID is excluded so an update that keeps its name passes; saving
            // "viewer" when another profile is named "Viewer" adds NOT_UNIQUE.
            if (this.Master.MasterEntities.Profiles.Where(p => p.ID != model.ID).Any(p => p.Name.ToUpper() == model.Name.ToUpper()))
            {
                messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }

            // Model errors and the uniqueness error are reported together in one
            // NotValidException.
            if (messages.Any())
            {
                throw new NotValidException(new Report(nameof(Profile), model.ID.ToString(), messages));
            }
        }
        #endregion
    }
}
