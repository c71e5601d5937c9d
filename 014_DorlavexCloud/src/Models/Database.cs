/*
 * Describes a database belonging to an account: its name and title, database and index type,
 * availability, size, transaction count, version, last build time and the earliest and latest
 * dates of its data.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models
{
	public class Database
	{
		public Database() { }

		/// <summary>
		/// Sets the account link and name only, so LastBuilt, MinDate and MaxDate stay null until
		/// assigned.
		/// </summary>
		public Database(int accountID, string name)
		{
			AccountID = accountID;
			Name = name;
		}

		public int AccountID { get; set; }

		public string DatabaseType { get; set; }

		public int ID { get; set; }

		public string IndexType { get; set; }

		public bool IsAvailable { get; set; }

		public bool IsVacuum { get; set; }

		public DateTime? LastBuilt { get; set; }

		public DateTime? MaxDate { get; set; }

		public DateTime? MinDate { get; set; }

		[MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Name { get; set; }

		public int Size { get; set; }

		public string SwapMethod { get; set; }

		[MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Title { get; set; }

		public int TransactionCount { get; set; }

		[MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
		public string Version { get; set; }
	}
}
