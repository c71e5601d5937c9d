/*
 * Looks up users without requiring an authenticated caller, working on the EFUsers set directly.
 * Username matching ignores surrounding spaces and letter case. The current user comes from the
 * username provider, and an anonymous user is returned when there is no username or no matching
 * record. Entities are mapped to models by the base class, with administrator status and language
 * added from the profile and user settings.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.App.Session;
using Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Contexts.Users
{
    public class UnauthenticatedUserContext : EntityContext<User, EFUser>, IUnauthenticatedUserContext
    {
        public UnauthenticatedUserContext(IMasterEntities masterEntities, IUsernameProvider usernameProvider) : base(masterEntities)
        {
            // Case-insensitive map that treats the model property "Group" as the entity property
            // "GroupName".
            ModelToEntityPropertiesMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "Group", "GroupName" } };
            MasterEntities = masterEntities;
            UsernameProvider = usernameProvider;
        }

        private IMasterEntities MasterEntities { get; }

        private IUsernameProvider UsernameProvider { get; }

        public EFUser FindEntityById(UserId userId)
        {
            return FindEntityByID(userId.Value);
        }

        public EFUser GetEntityById(UserId userId)
        {
            return GetEntityByID(userId.Value);
        }

        public User GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public User GetByGlobalID(GlobalIdentifier id)
        {
            var guid = id.AsGuid();
            // Single throws when no user has this global ID, or when more than one does.
            var entity = MasterEntities.EFUsers.Single(u => u.GlobalID == guid);
            return CreateModelFromEntity(entity);
        }

        public UserGuid GetGlobalIdFromId(UserId id)
        {
            int userId = id.Value;
            // Throws when the ID is absent, instead of returning an empty identifier.
            return UserGuid.From(MasterEntities.EFUsers.Where(u => u.ID == userId).Select(u => u.GlobalID).Single());
        }

        public UserId GetIdFromGlobalId(UserGuid globalID)
        {
            Guid userGlobalId = globalID.Value;
            return UserId.From(MasterEntities.EFUsers.Where(u => u.GlobalID == userGlobalId).Select(u => u.ID).Single());
        }

        public EFUser GetUserByUsername(string username)
        {
            // The throwing form of FindUserByUsername; a miss becomes NotFoundException for User.
            return FindUserByUsername(username) ?? throw new NotFoundException(typeof(User));
        }

        public IAuthorisationUser FindCurrentUser()
        {
            var currentUsername = UsernameProvider.Username;

            // This check happens before the lookup, so a null or blank name never reaches the Trim
            // call in FindUserByUsername.
            if (string.IsNullOrWhiteSpace(currentUsername))
            {
                return new AnonymousAuthorisationUser();
            }

            IAuthorisationUser currentUser = FindUserByUsername(currentUsername);

            // An unknown username also yields an anonymous user, so callers always receive a
            // non-null user.
            return currentUser ?? new AnonymousAuthorisationUser();
        }

        public EFUser FindUserByUsername(string username)
        {
            // Example: "  Alice " becomes "alice" and matches a stored "alice " as well. A null
            // username throws here.
            var tl_username = username.Trim().ToLower();

            // SingleOrDefault throws if two stored usernames differ only in case or in surrounding
            // spaces.
            return MasterEntities.EFUsers.SingleOrDefault(u => u.UserName_WithoutTrim.Trim().ToLower() == tl_username);
        }

        public bool DoesUserExistById(int userID)
        {
            return MasterEntities.EFUsers.Any(u => u.ID == userID);
        }

        protected override void MapEntityToModel(EFUser entity, User model)
        {
            base.MapEntityToModel(entity, model);

            // A missing profile, missing settings or no "Administration" entry each leave the user
            // marked as not an administrator.
            Entities.ProfileSetting administratorProfileSetting = entity.Profile?.ProfileSettings
                ?.SingleOrDefault(ps => ps.Name == "Administration");

            model.IsAdministrator = administratorProfileSetting?.Value ?? false;

            // Unlike the profile path, Settings is used without a null guard. A missing "Language"
            // setting leaves Language null.
            EFSetting userLanguageSetting = entity.Settings.SingleOrDefault(s => s.Name == "Language");

            model.Language = userLanguageSetting?.Value;
        }
    }
}
