/*
 * Plain data holder for one file: its name, text content and last-modified timestamp.
 */
#nullable enable

using System;

namespace Dorlavex.Master.Models
{
    public class DorlavexActionFile
    {
        public string? Filename { get; set; }
        public string? Content { get; set; }
        public DateTimeOffset LastModified { get; set; }
    }
}
