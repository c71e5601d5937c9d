/*
 * Validates a submitted user model, then either builds a new user or loads an existing one, and
 * returns that user. Permission and licence failures are raised as exceptions. A new user is
 * checked for create rights and, unless it is a template, for its licence request. It then gets a
 * fresh V7 GUID and a password when it is neither LDAP nor SSO authenticated, and is added to
 * master.Users. For an existing user the code blocks renaming the logged-in user, runs the
 * licence-change validators and the administer check, and clears the default template setting when
 * that template is demoted.
 */
using System;
using System.Linq;
using System.Web;
using Dorlavex.Controllers.API.Users.SaveUserValidation;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Master;
using Shared.Security;
using MultiLingual = Dorlavex.MultiLingual;
using User = Dorlavex.Models.Master.User;

namespace Dorlavex.Controllers.API.Users
{
    public static class CreateOrUpdateUser
    {
        public static Dorlavex.Models.Master.User Apply(MasterContext context, Dorlavex.Models.Master.DorlavexMaster master, ILicenceRequestValidator licenceRequestValidator, SaveUserModel userModel, Shared.GuidProvider.IGuidProvider guidProvider, bool isNewUser, bool isPartnerUser, bool nonDorlavexUserChangingPartnerUser, ref string password, IUserContext UserContext)
        {
            User user = null;

            // Model validation runs first on both paths and is checked against all existing users,
            // before any permission check.
            var validateUserModel = new ValidateUserModel();
            validateUserModel.Handle(new ValidateUserModelCommand
            {
                UserModel = userModel,
                SystemSettings = context.SystemSettingsRepository,
                ExistingUsers = master.Users.AsEnumerable().Cast<IUserModel>().ToList(),
                IsNew = isNewUser,
            });

            if (isNewUser)
            {
                if (!master.User.CanCreateUsers)
                {
                    throw new Exception(MultiLingual.LanguageResources.Language.YouDoNotHaveAuthorisationToCreateUsers);
                }

                if (!userModel.IsTemplate)
                {
                    licenceRequestValidator.Validate(new LicenceRequest(userModel));
                }


                user = new User
                {
                    GlobalID = guidProvider.NewV7Guid()
                };

                // An incoming password is kept when one is passed. Only a null password is filled
                // in, from the generator or from NewPassword, and the chosen value goes back to
                // the caller through ref.
                if (!userModel.IsLDAPAuthenticated && !userModel.IsSSOAuthenticated)
                {
                    if (password == null)
                    {
                        password = userModel.AutogeneratePassword ? master.GeneratePassword() : userModel.NewPassword;
                    }
                    UserContext.SetPasswordNoAuth(user, password);
                    // With ForceChange set, LastPasswordChange stays null. Otherwise it is stamped
                    // with the current UTC time.
                    user.LastPasswordChange = !userModel.ForceChange ? DateTime.UtcNow : (DateTime?)null;
                }

                master.Users.Add(user);
            }
            else
            {
                user = master.Users.Find(userModel.UserID);
                bool isCurrentUser = master.IsUserCurrentUser(user);

                // Both usernames are trimmed before the comparison, so a difference in surrounding
                // whitespace alone does not count as a rename.
                if (isCurrentUser && user.Username.Trim() != userModel.UserName.Trim())
                {
                    throw new Exception(MultiLingual.LanguageResources.Language.YouCannotUpdateTheUsernameOfTheLoggedInUser);
                }

                // Both licence validators run before the administer check, so a licence-change
                // error is raised ahead of an authorisation error.
                var validateLicences = new ValidateLicenceHasNotBeenIncorrectlyChanged();
                validateLicences.Handle(new ValidatePartnerLicenceHasNotBeenChangedCommand()
                {
                    CurrentLicenceType = user.DorlavexLicence,
                    UpdatedLicenceType = userModel.DorlavexLicence
                });
                validateLicences.Handle(new ValidateUserIsNotChangingOwnLicenceCommand()
                {
                    CurrentLicenceType = user.DorlavexLicence,
                    UpdatedLicenceType = userModel.DorlavexLicence,
                    IsTargetUserActingUser = isCurrentUser
                });

                if (!master.User.CanAdminister(user) || nonDorlavexUserChangingPartnerUser)
                {
                    throw new Exception(MultiLingual.LanguageResources.Language.YouAreNotAuthorisedToAdministerThisUser);
                }

                // A licence request is validated only when the target user is not a Dorlavex user,
                // this is not a partner edit, and the model is not a template.
                if (!user.IsDorlavex && !isPartnerUser && !userModel.IsTemplate)
                {
                    licenceRequestValidator.Validate(new LicenceRequest(user, userModel));
                }

                // When the user named as the default template is saved as a non-template, the
                // setting is cleared so it no longer names that user.
                if (user.IsTemplate && !userModel.IsTemplate && user.Username == context.SystemSettingsRepository.DefaultUserTemplate)
                {
                    context.SystemSettingsRepository.DefaultUserTemplate = null;
                }
            }

            return user;
        }
    }
}
