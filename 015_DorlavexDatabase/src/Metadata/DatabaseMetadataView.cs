/*
 * Wraps a DatabaseMetadata in read-only dictionaries of its dimensions, measures and streams keyed
 * by ID. The dictionaries are built once, in the constructor. A shared instance wraps the result
 * of DatabaseMetadata.UnavailableDatabase.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorlavex.Database.Metadata
{
	public class DatabaseMetadataView
	{
		public DatabaseMetadataView(DatabaseMetadata metadata)
		{
			// ToDictionary throws if two items share an ID, so duplicate IDs in the metadata make
			// construction fail.
			DimensionsById = new ReadOnlyDictionary<int, Dimension>(metadata.Dimensions.ToDictionary(d => d.ID));
			MeasuresById = new ReadOnlyDictionary<int, Measure>(metadata.Measures.ToDictionary(m => m.ID));
			StreamsById = new ReadOnlyDictionary<int, Stream>(metadata.Streams.ToDictionary(s => s.ID));
		}

		public IReadOnlyDictionary<int, Dimension> DimensionsById { get; }

		public IReadOnlyDictionary<int, Measure> MeasuresById { get; }

		public IReadOnlyDictionary<int, Stream> StreamsById { get; }

		public static DatabaseMetadataView UnavailableDatabase { get; } = new DatabaseMetadataView(DatabaseMetadata.UnavailableDatabase());
	}
}
