using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Models.CellComments
{
    public record CellComment
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public DateTime Created { get; set; }
        public DateTime? Modified { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public int DatabaseID { get; set; }

        /// <summary>
        /// DataAnnotations validation fails with the message key REQUIRED_PROPERTY when QueryXml is
        /// null; RestrictionXml below has no such attribute and may be null.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public QueryXml QueryXml { get; set; }

        public RestrictionXml RestrictionXml { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public Coordinate Coordinate { get; set; }
        /// <summary>
        /// Record equality compares this array by reference, so two instances with equal hash bytes
        /// in separate arrays are not equal.
        /// </summary>
        public byte[] Hash { get; set; }
        public int Version { get; set; }
    }

    public record Coordinate
    {
        public Column Column { get; set; }
        public IList<Selection> Selections { get; set; }

        public Coordinate()
        {
            // Starts as an empty list, so callers can add selections without a null check unless
            // the setter assigns null.
            Selections = new List<Selection>();
        }
    }
}
