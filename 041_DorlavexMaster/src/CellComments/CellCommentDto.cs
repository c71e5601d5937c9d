using System;
using System.Collections.Generic;
using Dorlavex.Master.Models.CellComments;

namespace Dorlavex.Master.CellComments
{
    /// <summary>
    /// A cell comment as the client sees it: the comment and the cell (row selections and column)
    /// it is shown on.
    /// </summary>
    public class CellCommentDto
    {
        public int ID { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public IList<Selection> Selections { get; set; }
        public Column Column { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public DateTime Created { get; set; }
        public DateTime? Modified { get; set; }
    }
}
