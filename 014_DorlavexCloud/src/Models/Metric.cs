/*
 * Records a named count for an account at a moment, optionally tied to a contact, with product,
 * group and detail text.
 */
using System;

namespace Dorlavex.Cloud.Models
{
	public class Metric
	{
		public Metric() { }

		public Metric(int accountID, string name)
		{
			AccountID = accountID;
			Name = name;
		}

		public int AccountID { get; set; }

		public int? ContactID { get; set; }

		public int Count { get; set; }

		public string Detail { get; set; }

		public string Group { get; set; }

		public int ID { get; set; }

		public DateTime Moment { get; set; }

		public string Name { get; set; }

		public string Product { get; set; }
	}
}
