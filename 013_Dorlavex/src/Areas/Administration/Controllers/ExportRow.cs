/*
 * One favourite's export record, filled from posted JSON and rendered as a single CSV line.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Shared.Extensions;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class ExportRow
    {
        public string Database { get; set; }
        public string Folders { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public string Result { get; set; }
        public string ResultText { get; set; }
        public int Time { get; set; }

        [SuppressMessage("Microsoft.Style", "SA1122:UseStringEmptyForEmptyStrings", Justification =
            "Early code suppression - to be removed when possible." )]
        public string csvLine()
        {
            // Writes six fields in the order Name, Database, Folders, Owner, Result, Time,
            // matching the header FavouriteController writes; Time is an int and skips CleanField,
            // and ResultText is not written.
            return String.Format("{0},{1},{2},{3},{4},{5}", Name.CleanField(), Database.CleanField(), Folders.CleanField(), Owner.CleanField(), Result.CleanField(), Time);
        }
    }
}
