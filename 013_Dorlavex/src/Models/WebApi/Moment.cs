/*
 * A named moment inside a period type, with a start date, an end date and a year. DataAnnotations
 * attributes constrain each value, and their messages come from the Language resources.
 */
using Dorlavex.Models.Validators;
using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models.WebApi
{
    public class Moment : WebApiObject
    {
        public int PeriodTypeID { get; set; }

        /// <summary>
        /// The Range bounds are parsed from the strings as DateTime values and are inclusive. The
        /// start and end are checked separately, not against each other.
        /// </summary>
        [Display(ResourceType = typeof(Language), Name = "EndDate")]
        [Range(typeof(DateTime), "2001-01-01", "2090-09-18", ErrorMessageResourceType = typeof(Language), ErrorMessageResourceName = "_MustBeBetween_And_")]
        public DateTime End { get; set; }

        /// <summary>
        /// ID carries the ValidationKey attribute read by ToValidationKeyString. The attribute is
        /// given Name as its argument.
        /// </summary>
        [ValidationKey(nameof(Name))]
        public int ID { get; set; }

        /// <summary>
        /// With AllowEmptyStrings false, Required rejects null, empty and whitespace-only names.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Language), ErrorMessageResourceName = "NameIsRequired")]
        public string Name { get; set; }

        [Display(ResourceType = typeof(Language), Name = "StartDate")]
        [Range(typeof(DateTime), "2001-01-01", "2090-09-18", ErrorMessageResourceType = typeof(Language), ErrorMessageResourceName = "_MustBeBetween_And_")]
        public DateTime Start { get; set; }

        [Display(ResourceType = typeof(Language), Name = "Year")]
        [Range(2001, 2090, ErrorMessageResourceType = typeof(Language), ErrorMessageResourceName = "_MustBeBetween_And_")]
        public int Year { get; set; }
    }
}
