/*
 * Log entry for an item: start date and optional end date, status, message, and optional row,
 * column and warning counts, linked to a source log.
 */
using System;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Item log table
    /// </summary>
    public class ItemLog
    {
        public int? ColumnCount { get; set; }

        public DateTime? EndDate {get;set;}

        public int ID {get;set;}

        public int ItemID {get;set;}

        public string  Message {get;set;}

        public int? RowCount {get;set;}

        public int SourceLogID { get; set; }
        
        public DateTime StartDate { get; set; }

        public string Status { get; set; }

        public int? WarningCount { get; set; }
    }
}
