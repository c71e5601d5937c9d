#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// A Bundle represents the most recent state of all channels and branches for a DorlavexConnect.
    ///
    /// We copy most properties down from the DorlavexConnect on DorlavexConnect APIs to make potential
    /// concurrency clashes / lost updates clearer than if the name was edited at the same time as
    /// the code.
    /// </summary>
    public class DorlavexConnectBundle
    {
        /// <summary>
        /// 32 characters, matching the Bundle column on versions.
        /// </summary>
        [MaxLength(32)]
        public string? Name { get; set; }
        public string? Author { get; set; }
        /// <summary>
        /// Uri properties are bound as parsed URIs, so invalid text fails binding.
        /// </summary>
        public Uri? HelpUrl { get; set; }
        public string? Description { get; set; }
        public Uri? LogoUrl { get; set; }

        /// <summary>
        /// When this DorlavexConnect bundle was first created
        /// </summary>
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// When this DorlavexConnect bundle was most recently updated
        /// </summary>
        public DateTimeOffset UpdatedAt { get; set; }

        /// <summary>
        /// Null means no default channel or branch is set.
        /// </summary>
        public string? DefaultChannelName { get; set; }
        public string? DefaultBranchName { get; set; }

        /// <summary>
        /// Never null on construction; values are untyped, so callers must check types themselves.
        /// </summary>
        public Dictionary<string, object?> DefaultParameters { get; set; } = new Dictionary<string, object?>();
        public Dictionary<string, object?> DefaultConfiguration { get; set; } = new Dictionary<string, object?>();
    }
}
