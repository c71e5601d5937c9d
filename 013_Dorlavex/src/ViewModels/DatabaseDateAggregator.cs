/*
 * Works out the newest build time and the newest verification time across a set of databases,
 * reading build times from the metadata cache.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Models;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ViewModels
{
	public class DatabaseDateAggregator
	{
		public DatabaseDateAggregator(IEnumerable<Dorlavex.Master.Models.Database> databases, IDatabaseMetadataCache metadataCache)
		{
			LatestModifiedDate = databases
				.Select(d => metadataCache.GetOrGenerateValue(d.Name))
				.Where(dm => dm.LastBuilt.HasValue)
				.Select(dm => dm.LastBuilt).Max();

			var databaseVerifiedDateMax = databases
				.Where(d => d.LastVerified.HasValue)
				.Select(d => d.LastVerified).Max();
			// With no verified date, the newest build time is taken as UTC and becomes an
			// offset-zero DateTimeOffset. With neither date, both results stay null.
			LatestVerifiedDate = databaseVerifiedDateMax ?? (LatestModifiedDate == null ? (DateTimeOffset?)null : DateTime.SpecifyKind(LatestModifiedDate.Value, DateTimeKind.Utc).ToUniversalTime());
		}

		public DateTime? LatestModifiedDate { get; }

		public DateTimeOffset? LatestVerifiedDate { get; }
	}
}
