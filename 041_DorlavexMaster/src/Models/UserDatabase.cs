/*
 * Links a user to a database with a default period, optional sequence, restriction XML text and a
 * sub-database name of up to 256 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Identity;

namespace Dorlavex.Master.Models
{
    public class UserDatabase : IUserDatabaseModel
    {
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int DatabaseID { get; set; }
        /// <summary>
        /// Though the type is nullable, a null DefaultPeriodID fails validation because of
        /// Required.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int? DefaultPeriodID { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string RestrictionXml { get; set; }
        public int? Sequence { get; set; }
        [MaxLength(256, ErrorMessage = "MAX_LENGTH:{1}")]
        public string SubDatabaseName { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int UserID { get; set; }
    }
}
