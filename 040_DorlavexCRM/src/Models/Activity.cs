using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// Represents a CRM Activity.
    /// </summary>
    public class Activity : ICustomisable
    {
        /// <summary>
        /// Gets or sets the ActivityCallType ID of the Activity.
        /// </summary>
        public int? CallTypeID { get; set; }

        /// <summary>
        /// Gets or sets the Campaign ID of the Activity.
        /// </summary>
        public int? CampaignID { get; set; }

        /// <summary>
        /// Gets or sets the User ID of the User who created this Activity.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int CreatedByID { get; set; }

        /// <summary>
        /// Gets or sets the date this Activity was created.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the date of this Activity.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the Description of this Activity.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the Duration in minutes of this Activity.
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// Gets or sets the People email was sent CC to.
        /// </summary>
        public string EmailCC { get; set; }

        /// <summary>
        /// Gets or sets the person who sent the email    .
        /// </summary>
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string EmailFrom { get; set; }

        /// <summary>
        /// Gets or sets whether the email is HTML or not.
        /// </summary>
        public bool EmailHTML { get; set; }

        /// <summary>
        /// Gets or sets the Entry ID of this email.
        /// </summary>
        public string EmailID { get; set; }

        /// <summary>
        /// Gets or sets the People the email was sent to.
        /// </summary>
        public string EmailTo { get; set; }

        /// <summary>
        /// Gets or sets the end date/time of this Activity.
        /// </summary>
        public DateTime? End { get; set; }

        /// <summary>
        /// Gets or sets the ID of this Activity.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Custom field values
        /// Keyed by custom field ID
        /// List should contain one value unless custom field definition allows multi-values.
        /// </summary>
        public Dictionary<int, IList<object>> CustomFieldValues { get; set; } = new Dictionary<int, IList<object>>();

        /// <summary>
        /// Gets or sets whether this Activity is marked for deletion.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets or sets the location where this Activity took place.
        /// </summary>
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the User ID of the User who last modified this Activity.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByID { get; set; }

        /// <summary>
        /// Gets or sets the date this Activity was last modified.
        /// </summary>
        public DateTime ModifiedOn { get; set; }


        /// <summary>
        /// Gets or sets the User ID of the Owner of this Activity.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int OwnerID { get; set; }

        /// <summary>
        /// Gets or sets the ID of the Activity which preceded this one.
        /// If not null then this Activity is a reply of, or otherwise a follow-up to the other Activity.
        /// </summary>
        public int? ParentID { get; set; }

        /// <summary>
        /// Gets or sets the start date/time of this Activity.
        /// </summary>
        public DateTime? Start { get; set; }

        /// <summary>
        /// Gets or sets the Status of this Activity.
        /// </summary>
        public int? StatusID { get; set; }

        /// <summary>
        /// Gets or sets the Subject of this Activity.
        /// </summary>
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the Type of this Activity.
        /// </summary>
        public int TypeID { get; set; }
    }
}
