/*
 * Runs ValidateUserModel.Handle on a ValidateUserModelCommand built around one existing user and a
 * faked password policy. A complete new user passes. Each single fault applied to that user throws
 * UserValidationException naming the property at fault. An existing user saved under its own name
 * with no password passes.
 */
using System.Collections.Generic;
using Dorlavex.Controllers.API.Users;
using Dorlavex.Controllers.API.Users.SaveUserValidation;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The checks a user save passes before the users API writes anything.
    /// </summary>
    public class ValidateUserModelTests
    {
        private static IUserModel Existing(int id, string username) =>
            new Fake<IUserModel>().On("get_ID", _ => id).On("get_Username", _ => username).Object;

        /// <summary>
        /// The existing user has ID 7 and a padded name, so the duplicate case also exercises
        /// trimming. isNew tells the validator whether it is creating or updating.
        /// </summary>
        private static ValidateUserModelCommand Command(SaveUserModel model, bool isNew) => new ValidateUserModelCommand
        {
            UserModel = model,
            IsNew = isNew,
            ExistingUsers = new List<IUserModel> { Existing(7, " Alice ") },
            // The policy here: at least 8 characters.
            SystemSettings = new Fake<ISystemSettingRepository>().On("IsPasswordValid", args => ((string)args[0]).Length >= 8).Object,
        };

        /// <summary>
        /// A baseline that passes every check; each fault case changes just one field of it.
        /// </summary>
        private static SaveUserModel NewUser() => new SaveUserModel
        {
            UserName = "bob",
            DisplayName = "Bob",
            NewPassword = "longenough",
            ConfirmPassword = "longenough",
        };

        [Fact]
        public void A_complete_new_user_passes()
        {
            new ValidateUserModel().Handle(Command(NewUser(), isNew: true));
        }

        [Theory]
        [InlineData("username", "UserName")]
        [InlineData("duplicate", "UserName")]
        [InlineData("short", "NewPassword")]
        [InlineData("mismatch", "ConfirmPassword")]
        [InlineData("autogenerate", "Email")]
        [InlineData("emaildetails", "Email")]
        public void A_faulty_save_is_rejected_naming_the_property(string fault, string property)
        {
            var model = NewUser();
            switch (fault)
            {
                case "username": model.UserName = ""; break;
                // Usernames compare trimmed and case-blind against other users.
                case "duplicate": model.UserName = "ALICE"; break;
                // Five characters fall below the faked eight-character policy. Both fields change,
                // so only the length fails and not the match.
                case "short": model.NewPassword = model.ConfirmPassword = "short"; break;
                case "mismatch": model.ConfirmPassword = "longenough2"; break;
                // Both of these are refused with Email as the property, for a user who has no
                // email set.
                case "autogenerate": model.AutogeneratePassword = true; break;
                case "emaildetails": model.EmailDetails = true; break;
            }

            var ex = Assert.Throws<UserValidationException>(() => new ValidateUserModel().Handle(Command(model, isNew: true)));
            Assert.Equal(property, ex.Property);
        }

        [Fact]
        public void Saving_an_existing_user_keeps_its_own_name_and_needs_no_password()
        {
            // UserID 7 is the existing user's own ID, so reusing that name here is not treated as
            // a duplicate.
            var model = new SaveUserModel { UserID = 7, UserName = "alice", DisplayName = "Alice" };

            new ValidateUserModel().Handle(Command(model, isNew: false));
        }
    }
}
