/*
 * User model exchanged with the API, validated through data annotations. The ErrorMessage values
 * are codes. For StringLength, {1} becomes the maximum, so a 60-character Team fails with
 * "MAX_LENGTH:50". A missing Name gives "REQUIRED_PROPERTY". The static and instance converters
 * move values to and from the User context model by building a new object and filling it through
 * CopyProperties.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Shared.Extensions;
using Shared.Models;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Dorlavex.Models.API
{
    public class ApiUser : IUserModel, ILicencedUser, IUserCommunication, IUserIdentifier, IIdentifiable
    {
        public ApiUserBudgetingAndForecastingPermissions BudgetingAndForecasting { get; set; }

        public bool CRMLicence { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Email { get; set; }

        public string Phone { get; set; }

        public string Group { get; set; }

        /// <summary>
        /// The integer ID is read and written through the UserId global identifier converter.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ID { get; set; }

        public Guid GlobalID { get; set; }

        public bool IsTemplate { get; set; }

        public bool IsLDAPAuthenticated { get; set; }

        public bool IsLocked { get; set; }

        public bool IsSSOAuthenticated { get; set; }

        public string Language { get; set; }

        [
           Required(ErrorMessage = "REQUIRED_PROPERTY"),
           Description("Full name of the user.")
        ]
        public string Name { get; set; }

        [
           Required(ErrorMessage = "REQUIRED_PROPERTY"),
           Description("The Dorlavex licence associated with the user. e.g. 'Full', 'Viewer'")
        ]
        public string DorlavexLicence { get; set; }

        public int? ProfileID { get; set; }

        public bool RebatesLicence { get; set; }

        [StringLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Team { get; set; }

        public string Territory { get; set; }

        public string Timezone { get; set; }

        [
            Required(ErrorMessage = "REQUIRED_PROPERTY"),
            StringLength(255, ErrorMessage = "MAX_LENGTH:{1}")
        ]
        public string Username { get; set; }

        /// <summary>
        /// Which members carry over depends on CopyProperties matching the two types.
        /// </summary>
        public static ApiUser FromContextModel(User contextUser)
        {
            var apiUser = new ApiUser();

            apiUser.CopyProperties(contextUser);

            return apiUser;
        }

        /// <summary>
        /// Returns a new User, leaving the ApiUser untouched.
        /// </summary>
        public static User ToContextModel(ApiUser apiUser)
        {
            var user = new User();

            user.CopyProperties(apiUser);

            return user;
        }

        /// <summary>
        /// Instance shortcut for the static conversion.
        /// </summary>
        public User ToContextModel()
        {
            return ToContextModel(this);
        }

    }
}
