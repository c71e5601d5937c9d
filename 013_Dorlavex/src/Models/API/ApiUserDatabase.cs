/*
 * Links a user to a database with a default period and restriction XML. It converts to and from
 * the UserDatabase context model through CopyProperties.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Shared.Extensions;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Dorlavex.Models.API
{
    public class ApiUserDatabase : IUserDatabaseModel
    {
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int DatabaseID { get; set; }

        /// <summary>
        /// Being nullable, Required rejects a null here with "REQUIRED_PROPERTY".
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int? DefaultPeriodID { get; set; }

        public string RestrictionXml { get; set; }

        /// <summary>
        /// Both validated as required and mapped through the UserId identifier converter.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int UserID { get; set; }

        /// <summary>
        /// Kept out of JSON in both directions. It is only available to server code.
        /// </summary>
        [JsonIgnore]
        public string SubDatabaseName { get; set; }

        /// <summary>
        /// Each conversion builds a new object. The source is not changed.
        /// </summary>
        public static ApiUserDatabase FromContextModel(UserDatabase contextUserDatabase)
        {
            var pocoUserDatabase = new ApiUserDatabase();

            pocoUserDatabase.CopyProperties(contextUserDatabase);

            return pocoUserDatabase;
        }

        public static UserDatabase ToContextModel(ApiUserDatabase apiUserDatabase)
        {
            var pocoUser = new UserDatabase();

            pocoUser.CopyProperties(apiUserDatabase);

            return pocoUser;
        }

        public UserDatabase ToContextModel()
        {
            return ToContextModel(this);
        }

    }
}
