/*
 * API view of a database with numeric and global IDs and a required title of at most 150
 * characters. FromContextModel builds it from a DatabaseMini through the CopyProperties extension.
 */
using Dorlavex.Master.Models;
using Shared.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Dorlavex.Models.API
{
    public class ApiDatabase
    {
        public int ID { get; set; }

        public Guid GlobalID { get;set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [StringLength(150, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Title { get; set; }

        public static ApiDatabase FromContextModel(DatabaseMini contextDatabase)
        {
            ApiDatabase apiDatabase = new ApiDatabase();
            apiDatabase.CopyProperties(contextDatabase);
            return apiDatabase;
        }
    }
}
