using System;
using System.Linq;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Wrapper class for data from the history table
    /// </summary>
    public class HistoryItemModel
    {
		/// <summary>
		/// Item ID
		/// </summary>
		public int ID { get; set; }

		/// <summary>
		/// Parent ID of item
		/// </summary>
		public int ParentID { get; set; }

		/// <summary>
		/// Type of information: ParamType, Name, Datasource, Hidden...
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// Row value e.g. Name, Features.CommonReporting
		/// </summary>
		public string Value { get; set; }
    }
}
