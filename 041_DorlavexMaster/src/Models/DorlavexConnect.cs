/*
 * Record with an integer key, a required name of at most 50 characters, a description that
 * defaults to empty, optional solution links, and an optional schedule string with its next-run
 * time.
 */
#nullable enable

using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class DorlavexConnect
    {
        public int ID { get; set; }

        [Required]
        [MaxLength(50)]
        public string Name { get; set; } = null!;

        [MaxLength(250)]
        public string Description { get; set; } = string.Empty;

        // Reserved for identifying duplicate solutions
        public int? SolutionID { get; set; }
        [MaxLength(50)]
        public string? SolutionItemIdentifier { get; set; }

        public string? Schedule { get; set; }
        public DateTimeOffset? NextRun { get; set; }
    }
}
