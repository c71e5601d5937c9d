/*
 * User access over User models and EFUser entities, with UserId and UserGuid identifiers. It
 * checks existence by ID, username or email and looks users up by ID, global ID or username. It
 * sets and expires passwords, creates partner and external users, activates invited users, counts
 * users per licence type and checks permissions. Methods prefixed WithoutAuth_ mirror several of
 * the lookups.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IUserContext : IEntityTypeContext<User, EFUser>, IIdentifierContext<UserId, UserGuid>
    {
        void AddFolderAccess(int userID, int folderID);

        bool DoesUserExistById(int id);

        bool DoesUserExistByUsername(string username);

        /// <summary>
        /// Takes an array of user IDs to exclude alongside the email.
        /// </summary>
        bool DoesUserExistByEmail(string email, int[] excludeIds);

        bool IsDorlavexSuperUser(User user);

        User GetByID(int id);
        
        User GetByGlobalID(GlobalIdentifier globalID);

        IEnumerable<User> GetAll();

        IEnumerable<User> WithoutAuth_GetAll();

        User WithoutAuth_GetByID(int id);

        User WithoutAuth_GetByGlobalID(GlobalIdentifier globalID);

        IEnumerable<User> WithoutAuth_GetMany(IList<int> ids);

        User WithoutAuth_GetByUserName(string userName);

        User FindUserByUsername(string username);

        void ExpirePassword(UserId userID);

        int GetCountOfAllUsersForLicenceType(string licenceType);

        Users.PartnerUser.NewPartnerUserInformation CreatePartnerUser(User partnerUser);

        Users.ExternalUser.NewExternalUserInformation CreateExternalUser(string emailAddress);

        User GetInvitedExternalUser(string inviteToken);

        void ActivateExternalUser(string inviteToken, string password);

        bool IsAuthorisedToShare();

        void SetPassword(UserId userID, string password);

        /// <summary>
        /// Takes an IPasswordDetailsAndMeta instead of a UserId, unlike SetPassword.
        /// </summary>
        void SetPasswordNoAuth(Shared.Security.IPasswordDetailsAndMeta user, string password);
    }
}
