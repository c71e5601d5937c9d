/*
 * Creates a partner user and then attaches its optional extras. It first validates the creator's
 * username and the count of existing Partner users, and that count is read before the new user
 * exists. The submitted model is mapped to a context user and created through the user context.
 * The returned ID is then used to add a query-logging setting, export access through custom
 * actions, and folder access. All four collaborators are supplied through the constructor.
 */
using Dorlavex.Controllers.API.Users.SaveUserValidation;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Users.PartnerUser;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;

namespace Dorlavex.Controllers.API.Users
{
    public class CreatePartnerUser
    {
        public CreatePartnerUser(ISettingContext settingContext,
                                 IUserContext userContext,
                                 IAuthorisationRequestor requestor,
                                 CustomActionContext customActionContext)
        {
            SettingContext = settingContext;
            UserContext = userContext;
            Requestor = requestor;
            CustomActionContext = customActionContext;
        }

        private CustomActionContext CustomActionContext { get; }
        private ISettingContext SettingContext { get; }
        private IUserContext UserContext { get; }
        private IAuthorisationRequestor Requestor { get; }

        public NewPartnerUserInformation Create(SaveUserModel userModel)
        {
            var validatePartnerCreation = new ValidatePartnerUserCreation();
            validatePartnerCreation.Handle(new ValidatePartnerUserCreationCommand
            {
                CreatorUsername = Requestor.Username,
                ExistingPartnerUsersCount = UserContext.GetCountOfAllUsersForLicenceType("Partner")
            });

            var user = ConvertToContextModel(userModel);

            var partnerInfo = UserContext.CreatePartnerUser(user);

            // When logging is requested, a LogQuery setting is stored unencrypted with the string
            // form of true as its value.
            if (userModel.Logging)
            {
                SettingContext.Create(new Setting
                {
                    IsEncrypted = false,
                    Name = "LogQuery",
                    UserID = partnerInfo.ID,
                    Value = true.ToString()
                });
            }

            // A null export or folder list is skipped, and each ID in a list adds one grant for
            // the new user's ID.
            if (userModel.Exports != null)
            {
                foreach (var exportID in userModel.Exports)
                {
                    CustomActionContext.AddUser(exportID, partnerInfo.ID);
                }
            }

            if (userModel.Folders != null)
            {
                foreach (var folderID in userModel.Folders)
                {
                    UserContext.AddFolderAccess(partnerInfo.ID, folderID);
                }
            }

            return partnerInfo;
        }

        /// <summary>
        /// LDAP authentication is always set to false for partner users. Model fields not listed
        /// here are not carried over to the context user.
        /// </summary>
        private User ConvertToContextModel(SaveUserModel userModel)
        {
            return new User
            {
                CRMLicence = userModel.CRMLicence,
                Email = userModel.Email,
                Group = userModel.GroupName,
                HomeDashboardID = userModel.HomeDashboardID,
                IsLDAPAuthenticated = false,
                IsLocked = userModel.IsLocked,
                Language = userModel.Language,
                Mobile = userModel.Mobile,
                Name = userModel.DisplayName,
                DorlavexLicence = userModel.DorlavexLicence,
                Phone = userModel.Phone,
                RebatesLicence = userModel.RebatesLicence,
                ShowSplash = userModel.ShowSplash,
                Team = userModel.Team,
                Territory = userModel.Territory,
                Timezone = userModel.Timezone,
                Username = userModel.UserName,
            };
        }
    }
}
