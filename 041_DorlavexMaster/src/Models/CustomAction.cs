/*
 * Defines a custom action and its last job state: code, language, type, schedule JSON, next run
 * and the job's timestamps, status and message. Required and MaxLength attributes set the
 * validation limits, with "MAX_LENGTH:{1}" receiving each limit. Json.NET uses ShouldSerializeCode
 * to leave the code out when it is blank.
 */
using FluentValidation;
using JsonSubTypes;
using Newtonsoft.Json;
using Dorlavex.Master.Constants;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Master.Models
{
    public class CustomAction : ICustomAction
    {
        public string Code { get; set; }

        [MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Description { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Group { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Icon { get; set; }

        public int ID { get; set; }

        public string JobMessage { get; set; }
        public DateTime? JobStart { get; set; }
        public DateTime? JobSubmitted { get; set; }
        public DateTime? JobFinished { get; set; }
        /// <summary>
        /// Starts as JobID.None, so an action that has never run still has a JobID value.
        /// </summary>
        public JobID JobID { get; set; } = JobID.None;

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string JobStatus { get; set; }

        /// <summary>
        /// Language, Name and Type are required and limited to 50 characters; an empty Name fails
        /// with "REQUIRED_PROPERTY".
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY"), MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Language { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY"), MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }

        public DateTime? NextRun { get; set; }

        public string ScheduleJSON { get; set; }

        public int? SolutionID { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string SolutionItemIdentifier { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY"), MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Type { get; set; }

        /// <summary>
        /// Marked read-only through System.ComponentModel, so component tools treat the triggering
        /// actions as data to display, not to edit.
        /// </summary>
        [ReadOnly(true)]
        public IEnumerable<MiniCustomActionDto> TriggeredBy { get; set; }

        /// <summary>
        /// Null, empty or whitespace Code is left out of the serialised JSON, while any other value
        /// is written as is.
        /// </summary>
        public bool ShouldSerializeCode()
            => !(string.IsNullOrWhiteSpace(Code));

        public bool HideParametersInExport { get; set; }
    }
}
