/*
 * Stores and reads named settings that belong to a profile, using the entity set in
 * Cloud.Entities. Create and Update run Validate first, so a setting is written only when its
 * profile exists and no other setting of the same profile has the same name ignoring case. Failing
 * that, a NotValidException carries every collected message. Writes map the model onto an entity
 * and save at once, and reads turn the stored entities into models.
 */
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Dorlavex.Cloud.Settings.Read;
using Dorlavex.Cloud.Settings.Write;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Cloud.Contexts
{
    public class ProfileSettingContext : CloudEntityContext<Models.ProfileSetting, Entities.ProfileSetting>
    {
        public ProfileSettingContext(CloudContext cloud) : base(cloud, cloud.Entities)
        {
        }

        public void Create(Models.ProfileSetting model)
        {
            Validate(model);

            var entity = new Entities.ProfileSetting();
            MapModelToEntity(model, entity);
            Cloud.Entities.ProfileSettings.Add(entity);
            Cloud.Entities.SaveChanges();
            // The key is read back only after SaveChanges, which is when the store has filled in
            // the new entity's ID.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);
            Cloud.Entities.ProfileSettings.Remove(entity);
            Cloud.Entities.SaveChanges();
        }

        public Models.ProfileSetting FindByNameForProfile(int profileID, string name)
        {
            // SingleOrDefault throws when two rows match, so this lookup depends on names staying
            // unique per profile. The match here is plain equality, not the lower-cased comparison
            // Validate uses.
            var setting = Cloud.Entities
                .ProfileSettings
                .SingleOrDefault(p => p.ProfileID == profileID && p.Name == name);
            if (setting == null) return null;
            return CreateModelFromEntity(setting);
        }

        public IEnumerable<Models.ProfileSetting> GetAllByProfileID(int profileID)
        {
            var query = Cloud.Entities
                .ProfileSettings
                .Where(p => p.ProfileID == profileID);

            return CreateModelsFromEntities(query);
        }

        public Models.ProfileSetting GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void Update(Models.ProfileSetting model)
        {
            Validate(model);
            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);
            Cloud.Entities.SaveChanges();
        }

        private void Validate(Models.ProfileSetting model)
        {
            var messages = ValidateModel(model);

            // This check runs even when ValidateModel has already reported problems, so the caller
            // gets all messages in one report.
            if (Cloud.Profiles.FindEntityByID(model.ProfileID) == null)
                messages.Add(new Message(nameof(model.ProfileID), "INVALID_VALUE"));

            if (!string.IsNullOrWhiteSpace(model.Name))
            {
                // On Update, p.ID != model.ID skips the setting's own row, so renaming "Theme" to
                // "THEME" passes. A new "theme" beside an existing "Theme" in the same profile
                // fails as NOT_UNIQUE.
                if (Cloud.Entities.ProfileSettings.Any(p => p.ProfileID == model.ProfileID && p.ID != model.ID && p.Name.ToLower() == model.Name.ToLower()))
                {
                    messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
                }
            }

            if (messages.Any())
                throw new NotValidException(new Report(nameof(Models.ProfileSetting), model.ID.ToString(), messages));
        }
    }
}
