namespace Dorlavex.Master.Contexts
{
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.Master.Entities;
    using Dorlavex.Master.Helpers.ProfileSettings;
    using Dorlavex.Master.Models;
    using Dorlavex.SharedModels;
    using Shared.Exceptions;
    using Shared.Validation;
    using ProfileSetting = Dorlavex.Master.Models.ProfileSetting;

    /// <summary>
    /// Class dealing with the profilesetting entity.<br />
    /// Profile settings define what a given profile (or user) can do; and usually in conjunction with a license, the operations they are permitted to use.
    /// </summary>
    internal class ProfileSettingContext : EntityContext<ProfileSetting, Entities.ProfileSetting>, IProfileSettingContext
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="ProfileSettingContext"/> class.
        /// </summary>
        /// <param name="masterEntities">Master entities.</param>
        /// <param name="authorisationRequestor">The authorisation requestor.</param>
        public ProfileSettingContext(IMasterEntities masterEntities, Dorlavex.SharedModels.IAuthorisationRequestor authorisationRequestor, ILicenceRestrictedProfileSettingProvider licenceRestrictedProfileSettingProvider)
            : base(masterEntities)
        {
            // This class keeps its own reference to the same entities passed to the base class.
            MasterEntities = masterEntities;
            AuthorisationRequestor = authorisationRequestor;
            this.ProfileSettingTransformer = licenceRestrictedProfileSettingProvider;
        }

        /// <summary>
        /// Gets the master entities.
        /// </summary>
        private IMasterEntities MasterEntities { get; }

        /// <summary>
        /// Gets the authorisation requestor.
        /// </summary>
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        /// <summary>
        /// Helper which applies modifications for the profile settings based on licence.
        /// </summary>
        private ILicenceRestrictedProfileSettingProvider ProfileSettingTransformer { get; }

        public void Create(ProfileSetting model)
        {
            // Unlike ProfileContext, a missing right is checked here and NotAuthorisedException is
            // thrown explicitly.
            if (!AuthorisationRequestor.IsAuthorised("Administration_Profiles"))
            {
                throw new NotAuthorisedException();
            }

            Validate(model);

            var entity = new Entities.ProfileSetting();
            this.MapModelToEntity(model, entity);

            this.MasterEntities.ProfileSettings.Add(entity);
            this.MasterEntities.SaveChanges();

            model.ID = entity.ID;
        }

        /// <summary>
        /// Get the profile setting entities for the specified profile ID.
        /// </summary>
        /// <param name="profileID">Profile ID.</param>
        /// <returns>Collection of entities.</returns>
        public IEnumerable<Entities.ProfileSetting> GetAllEntitiesForProfile(int profileID)
        {
            // The query is deferred; each enumeration runs against the database again.
            return this.MasterEntities.ProfileSettings.Where(ps => ps.ProfileID == profileID);
        }

        public IEnumerable<ProfileSetting> GetAllForProfile(int profileID)
        {
            var entities = this.GetAllEntitiesForProfile(profileID);
            return this.CreateModelsFromEntities(entities);
        }

        /// <summary>
        /// Retrieve profile settings for the given user, including the settings for the license and client aswell.<br></br>
        /// This is new API for centralising checks for various modules across the app
        /// </summary>
        /// <param name="user">User whose profile (user.ProfileID) is used.</param>
        /// <returns>Key, Value pairs where Value is a bool. Key being setting key.<br></br>
        /// Downloads -> Enabled, Downloads -> Image -> Enabled, Downloads -> PowerPoint -> Enabled etc.</returns>
        public Dictionary<string, bool> GetAllForUser(User user, bool includeAggregateSettings= true)
        {
            // A missing user or a user without a profile gets an empty dictionary, not an
            // exception.
            if (user == null || !user.ProfileID.HasValue)
            {
                return new Dictionary<string, bool>();
            }

            // The query is materialised before the values are overwritten, so the licence changes
            // apply to these copies and are never saved back.
            var entities = GetAllEntitiesForProfile(user.ProfileID.Value).ToList();
            var models = CreateModelsFromEntities(entities).ToList();

            foreach (var setting in models)
            {
                // Each stored value is passed through the licence provider, so the result can
                // differ from what is stored for the profile.
                setting.Value = this.ProfileSettingTransformer.GetTransformedValue(user, setting.Name, setting.Value);
            }

            // The user is passed as both arguments of the collection; includeAggregateSettings is
            // passed straight through.
            return new ProfileSettingsCollection(user, user, models,includeAggregateSettings).ToDictionary();
        }

        /// <summary>
        /// Find the setting for the specified profile by name.
        /// </summary>
        /// <param name="profileID">Profile ID.</param>
        /// <param name="name">Setting name.</param>
        /// <returns>Profile setting.</returns>
        public ProfileSetting? FindByNameForProfile(int profileID, string name)
        {
            // Names match ignoring case; SingleOrDefault throws if a profile has two settings
            // whose names differ only in case, which Validate is meant to prevent.
            var entity = this.MasterEntities.ProfileSettings.SingleOrDefault(ps => ps.ProfileID == profileID && ps.Name.ToUpper() == name.ToUpper());
            return CreateModelFromEntity(entity);
        }

        public void Update(ProfileSetting model)
        {
            if (!AuthorisationRequestor.IsAuthorised("Administration_Profiles"))
            {
                throw new NotAuthorisedException();
            }

            Validate(model);

            var entity = this.GetEntityByID(model.ID);
            this.MapModelToEntity(model, entity);

            this.MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Validate the profile settings for the given entity model
        /// </summary>
        /// <param name="model">The entity to validate</param>
        public void Validate(ProfileSetting model)
        {
            var messages = ValidateModel(model);

            // Uniqueness is per profile and ignores case; the same name may appear in different
            // profiles, and the setting's own ID is excluded so an update can keep its name.
            if (this.MasterEntities.ProfileSettings.Any(ps => ps.ProfileID == model.ProfileID && ps.ID != model.ID && ps.Name.ToUpper() == model.Name.ToUpper()))
            {
                messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report(nameof(ProfileSetting), model.ID.ToString(), messages));
            }
        }
    }
}
