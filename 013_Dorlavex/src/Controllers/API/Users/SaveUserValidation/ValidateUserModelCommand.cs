/*
 * Bundles the submitted user model, system setting access, the existing users and a new-user flag
 * for a validation of a user save.
 */
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using System.Collections.Generic;

namespace Dorlavex.Controllers.API.Users.SaveUserValidation
{
    public class ValidateUserModelCommand
    {
        public SaveUserModel UserModel { get; set; }
        public ISystemSettingRepository SystemSettings { get; set; }
        public ICollection<IUserModel> ExistingUsers { get; set; }
        public bool IsNew { get; set; }
    }
}
