/*
 * Carries one build's outcome for the database named by DatabaseID: its times, size, error flag
 * and text, and data-warnings flag.
 */
using System;

namespace Dorlavex.Cloud.Models
{
	public class Build
	{
		public Build() { }

		public int DatabaseID { get; set; }
		public DateTime End { get; set; }
		public string Error { get; set; }
		public DateTime? FirstStreamMaxDate { get; set; }
		public bool HasDataWarnings { get; set; }
		public bool HasError { get; set; }
		public int ID { get; set; }
		public int Size { get; set; }
		public DateTime Start { get; set; }
		public int Time { get; set; }
	}
}
