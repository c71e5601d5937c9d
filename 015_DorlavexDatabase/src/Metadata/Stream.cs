/*
 * Serializable description of a stream: its identity, type, flags, date range and transaction
 * count. It also holds the dimensions and measures the stream relates to, keyed by ID, with each
 * entry recording whether it is mapped.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class Stream
	{
		[Serializable]
		public class RelatedInformation
		{
			public bool IsMapped { get; set; }
		}

		public IDictionary<int, RelatedInformation> Dimensions { get; set; }

		public int ID { get; set; }

		public Guid? GlobalID { get; set; }

		public bool IsBalance { get; set; }

		public bool IsSuppressed { get; set; }

		public DateTime? MaxDate { get; set; }

		public IDictionary<int, RelatedInformation> Measures { get; set; }

		public DateTime? MinDate { get; set; }

		public string Name { get; set; }

		public int TransactionCount { get; set; }

		public string Type { get; set; }
	}
}
