/*
 * Loads a description of one database from a SQL connection and exposes it as properties and as a
 * JSON summary. The description covers the Options rows, synonyms, dimensions, scalars, measures,
 * count measures, period types with their periods, streams and transaction properties. Populate
 * runs the loaders in a fixed order because later loaders take earlier results. Dimension
 * properties feed the dimension loader, scalars feed the measure loader, and measures and
 * dimensions feed the stream loader. Count measures and the finance statement loader receive this
 * object once the parts they may read are filled.
 */
using Newtonsoft.Json;
using Dorlavex.Database.Metadata.Loader;
using Dorlavex.Database.Options;
using Shared;
using Shared.Extensions;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class DatabaseMetadata
	{
		/// <summary>
		/// Every collection starts empty and the object counts as available, so an instance built
		/// without loading (as UnavailableDatabase does) can still be read without null checks on
		/// the lists.
		/// </summary>
		public DatabaseMetadata()
		{
			CountMeasures = new List<Measure>();
			Dimensions = new List<Dimension>();
			Measures = new List<Measure>();
			Options = new Dictionary<string, string>();
			PeriodTypes = new List<PeriodType>();
			Scalars = new List<Scalar>();
			Streams = new List<Stream>();
			Synonyms = new Dictionary<string, string>();
			TransactionProperties = new List<Property>();
			IsAvailable = true;
		}

		/// <summary>
		/// Remembers the connection's current database, loads from the named one, then switches the
		/// connection back. DatabaseName is the requested name, not one read back from the
		/// connection.
		/// </summary>
		public DatabaseMetadata(string databaseName, IWrappedSqlConnection sqlConnection)
			:this()
		{
			var databaseNameToRestore = sqlConnection.DatabaseName;
			sqlConnection.ChangeDatabaseAndOpen(databaseName);

			Populate(sqlConnection);

			sqlConnection.ChangeDatabaseAndOpen(databaseNameToRestore);
			DatabaseName = databaseName;
		}

		/// <summary>
		/// Loads from whatever database the connection already points at; DatabaseName is left null
		/// by this path.
		/// </summary>
		public DatabaseMetadata(IWrappedSqlConnection databaseSqlConnection)
			: this()
		{
			Populate(databaseSqlConnection);
		}

		public IReadOnlyDictionary<string, List<DimensionNameAndGlobalId>> AdditionalDimensionsDataForCustomStatement { get; set; }

		/// <summary>
		/// Builds a new dictionary on every get, keeping each key and projecting its list to names
		/// in the same order. It returns null when the source dictionary is null.
		/// </summary>
		public IReadOnlyDictionary<string, List<string>> AdditionalDimensionsForCustomStatement
		{
			get
			{
				var dict = AdditionalDimensionsDataForCustomStatement;
				if (dict == null)
					return null;
				return dict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Select(val => val.Name).ToList());
			}
		}

		/// <summary>
		/// Same projection as the names view, taking GlobalId instead, so for any key position i
		/// here matches position i in AdditionalDimensionsForCustomStatement.
		/// </summary>
		public IReadOnlyDictionary<string, List<Guid?>> AdditionalDimensionGlobalIdsForCustomStatement
		{
			get
			{
				var dict = AdditionalDimensionsDataForCustomStatement;
				if (dict == null)
					return null;
				return dict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Select(val => val.GlobalId).ToList());
			}
		}

		public List<Measure> CountMeasures { get; set; }

		public string DatabaseName { get; set; }

		public string DatabaseType { get; set; }

		public virtual List<Dimension> Dimensions { get; set; }

		public DateTime? FirstStreamMaxDate { get; set; }

		public string IndexType { get; set; }

		public bool IsAvailable { get; set; }

		public bool IsDesigned { get; set; }

		public bool IsFinance { get; set; }

		public bool IsSearch { get; set; }

		public bool IsSingle { get; set; }

		public string DisplayName { get; set; }
		public DateTime? LastBuilt { get; set; }
		/// <summary>
		/// SpecifyKind marks the stored value as UTC, so ToUniversalTime leaves the clock time as
		/// is. A stored 10:00 becomes 10:00 with offset +00:00.
		/// </summary>
		public DateTimeOffset? LastBuiltOffset => LastBuilt == null ? null : (DateTimeOffset?)(DateTime.SpecifyKind((DateTime)LastBuilt, DateTimeKind.Utc).ToUniversalTime());

		/// <summary>
		/// A change token compared only as text. LastBuilt, or the default DateTime when null, is
		/// formatted with the current culture and joined to the raw PostBuildModifiedOn option,
		/// which is empty when the key is absent.
		/// </summary>
		public string LastModifiedOpaque
		{
			get
			{
				string postBuildModifiedOnString;
				Options.TryGetValue("PostBuildModifiedOn", out postBuildModifiedOnString);
				DateTime lastBuilt = LastBuilt ?? new DateTime();
				return $"{lastBuilt}:{postBuildModifiedOnString}";
			}
		}

		/// <summary>
		/// Reads the in-memory Options loaded by Populate, not the database. A missing key or text
		/// not in the exact facade format gives null.
		/// </summary>
		public DateTime? PostBuildModifiedOn
		{
			get
			{
				string postBuildModifiedOnString;
				Options.TryGetValue("PostBuildModifiedOn", out postBuildModifiedOnString);
				return DatabasePostBuildModifiedOnFacade.ConvertValueToNullableDateTime(postBuildModifiedOnString);
			}
		}

		/// <summary>
		/// Prefers the post-build stamp and falls back to the build time when that stamp is missing
		/// or unparsable.
		/// </summary>
		public DateTime? LastModified => PostBuildModifiedOn ?? LastBuilt;

		public DateTime MaxDate { get; set; }

		public int MaxYear { get; set; }

		public List<Measure> Measures { get; set; }

		public DateTime MinDate { get; set; }

		public int MinYear { get; set; }

		public Dictionary<string, string> Options { get; set; }

		public List<PeriodType> PeriodTypes { get; set; }

		public string RetainedEarningsCode { get; set; }

		public List<Scalar> Scalars { get; set; }

		public virtual List<Stream> Streams { get; set; }

		public Dictionary<string, string> Synonyms { get; set; }

		public List<Property> TransactionProperties { get; set; }

		public string Version { get; set; }

		public static DatabaseMetadata UnavailableDatabase()
		{
			return new DatabaseMetadata { IsAvailable = false };
		}

		/// <summary>
		/// Dimension and period type names become dictionary keys, so a repeated name makes Add
		/// throw. MinPeriodYear and MaxPeriodYear come from the stream-derived date bounds.
		/// </summary>
		public string ToJson()
		{
			var dimensions = new Dictionary<string, List<object>>();
			foreach (var dimension in Dimensions)
			{
				var properties = new List<object>();
				foreach (var property in dimension.Properties)
					properties.Add(new
					{
						ID = property.ID,
						Name = property.Name
					});

				dimensions.Add(dimension.Name, properties);
			}

			var periodTypes = new Dictionary<string, List<object>>();
			foreach (var periodType in PeriodTypes)
			{
				// A period type with a negative ID is written with null instead of a moments list,
				// yet it still appears with its ID in PeriodTypesToIDs.
				if (periodType.ID < 0)
				{
					periodTypes.Add(periodType.Name, null);
					continue;
				}

				var moments = new List<object>();
				foreach (var moment in periodType.Moments)
					moments.Add(new
					{
						Year = moment.Year,
						Name = moment.Name,
						Start = moment.Start.GetTime(),
						End = moment.End.GetTime()
					});

				periodTypes.Add(periodType.Name, moments);
			}

			var periodTypesToIDs = new Dictionary<string, int>();
			foreach (var periodType in PeriodTypes)
				periodTypesToIDs.Add(periodType.Name, periodType.ID);


			return JsonConvert.SerializeObject(new
			{
				Streams = Streams.Select(s => s.Name).ToList(),
				Measures = Measures.Select(m => m.Name).ToList(),
				Dimensions = Dimensions.Select(d => d.Name).ToList(),
				DimensionsToProperties = dimensions,
				PeriodTypes = periodTypes,
				PeriodTypesToIDs = periodTypesToIDs,
				MinPeriodYear = MinDate.Year,
				MaxPeriodYear = MaxDate.Year,
				RetainedEarningsCode
			});
		}

		private void Populate(IWrappedSqlConnection databaseSqlConnection)
		{
			// Options are read first because every later flag comes from them. A repeated ID makes
			// Add throw, and a NULL Value fails the string cast.
			using (var dr = databaseSqlConnection.DataTable("SELECT ID, Value FROM Options").Rows.Cast<DataRow>().GetEnumerator())
				while (dr.MoveNext())
				{
					var row = dr.Current;
					Options.Add((string)row["ID"], (string)row["Value"]);
				}

			// Loops over a copy because matching keys are removed from Options inside the loop.
			// For example, "CustomerSynonym" with a blank value becomes Synonyms["Customer"] =
			// "Customer", and a value of "NoSales" is stored as "No Sales".
			foreach (KeyValuePair<string, string> kvp in Options.ToList())
			{
				if (kvp.Key.Contains("Synonym"))
				{
					var key = kvp.Key.Replace("Synonym", "");
					var value = kvp.Value;
					if (string.IsNullOrWhiteSpace(value))
						value = key;
					if (value == "NoSales")
						value = "No Sales";
					Synonyms.Add(key, value);
					Options.Remove(kvp.Key);
				}
			}

			// IsDesigned depends only on the key being present. The other flags need a value that
			// bool.Parse accepts, and any other text throws.
			IsDesigned = Options.ContainsKey("ProjectVersion");
			IsSearch = Options.ContainsKey("IsSearch") && bool.Parse(Options["IsSearch"]);
			IsSingle = Options.ContainsKey("IsSingle") && bool.Parse(Options["IsSingle"]);
			IsFinance = Options.ContainsKey("IsFinance") && bool.Parse(Options["IsFinance"]);

			Version = Options.ContainsKey("VacuumVersion") ? Options["VacuumVersion"] : "0";
			RetainedEarningsCode = Options.ContainsKey("RetainedEarningsCode") ? Options["RetainedEarningsCode"] : "";
			DisplayName = Options.ContainsKey("DisplayName") ? Options["DisplayName"] : "";

			var dimensionProperties = new DimensionPropertyMetadataLoader(databaseSqlConnection).Load();

			Dimensions = new DimensionMetadataLoader(databaseSqlConnection, Synonyms, dimensionProperties).Load();

			// Only finance databases load extra statement dimensions; the loader is told whether
			// the Branch table has global identifiers.
			if (IsFinance)
			{
				var globalIdsExist = MetadataLoader.GlobalIdentifiersExistForTable(databaseSqlConnection, "Branch");
				new AdditionalDimensionsForStatementsLoader(databaseSqlConnection, globalIdsExist).Load(this);
			}

			using (var dr = databaseSqlConnection.DataTable("SELECT ID, Name FROM Scalar").Rows.Cast<DataRow>().GetEnumerator())
				while (dr.MoveNext())
				{
					var row = dr.Current;
					Scalars.Add(new Scalar((int)row["ID"], (string)row["Name"]));
				}

			Measures = new MeasureMetadataLoader(databaseSqlConnection, Scalars).Load();

			CountMeasures = CountMeasureMetadataLoader.Generate(this);

			// SELECT * lets the code detect the optional PeriodQty and Moving columns; each is 0
			// when its column is absent.
			var globalPeriodTypesTable = databaseSqlConnection.DataTable("SELECT * FROM PeriodType WHERE Depth > 0");

			var globalHasPeriodQty = globalPeriodTypesTable.Columns.Cast<DataColumn>().Any(c => c.ColumnName == "PeriodQty");
			var globalHasMovingIndicator = globalPeriodTypesTable.Columns.Cast<DataColumn>().Any(c => c.ColumnName == "Moving");

			using (var dr = globalPeriodTypesTable.Rows.Cast<DataRow>().GetEnumerator())
				while (dr.MoveNext())
				{
					var row = dr.Current;

					PeriodTypes.Add(new PeriodType
					{
						ID = (int)row["ID"],
						Name = (string)row["Name"],
						Depth = (int)row["Depth"],
						PeriodQty = globalHasPeriodQty ? (int)row["PeriodQty"] : 0,
						Moving = globalHasMovingIndicator ? (int)row["Moving"] : 0
					});
				}
			// Ordering by StartAt makes each period type's Moments list run in start order.
			var sql = "SELECT PeriodTypeID, ID, Name, StartAt, EndAt, CustomYear FROM Period WHERE PeriodTypeID IN (" + string.Join(", ",PeriodTypes.Select(t => t.ID)) + ") order by StartAt";
			using (var dr = databaseSqlConnection.DataTable(sql).Rows.Cast<DataRow>().GetEnumerator())
				while (dr.MoveNext())
				{
					var row = dr.Current;

					// The query only returns rows for the loaded type IDs, so Single finds exactly
					// one type unless IDs repeat.
					var pt = PeriodTypes.Single(t => t.ID == (int)row["PeriodTypeID"]);
					var moment = new Moment(pt, (string)row["Name"])
					{
						ID = (int)row["ID"],
						Year = (int)row["CustomYear"],
						Start = (DateTime)row["StartAt"],
						End = (DateTime)row["EndAt"]
					};
					pt.Moments.Add(moment);
				}

			Streams = new StreamMetadataLoader(databaseSqlConnection, Measures, Dimensions, IsFinance).Load();

			// Max and Min skip null stream dates and give null when every date is null or there
			// are no streams. In that case both bounds fall back to the current local time.
			MaxDate = Streams.Max(s => s.MaxDate) ?? DateTime.Now;
			MaxYear = MaxDate.Year;
			MinDate = Streams.Min(s => s.MinDate) ?? DateTime.Now;
			MinYear = MinDate.Year;

			// SingleOrDefault throws if more than one stream has ID 1; the catch then leaves
			// FirstStreamMaxDate null.
			try
			{
				var firstStream = Streams.SingleOrDefault(s => s.ID == 1);
				if (firstStream != null)
					FirstStreamMaxDate = firstStream.MaxDate;			
			}
			catch (Exception) {FirstStreamMaxDate = null;}

			// Uses the connection's current database name, which in the named constructor is the
			// database switched to for loading.
			LastBuilt = Utilities.DorlavexDatabaseLastBuilt(databaseSqlConnection, databaseSqlConnection.DatabaseName);

			TransactionProperties = new PropertyMetadataLoader(databaseSqlConnection).Load();

			// Later checks overwrite earlier ones, so Financial wins over Search and Search wins
			// over Single. Default is set only when no flag is set.
			if (IsSingle)
				DatabaseType = "Single";
			if (IsSearch)
				DatabaseType = "Search";
			if (IsFinance)
				DatabaseType = "Financial";
			if (!IsSingle && !IsSearch && !IsFinance)
				DatabaseType = "Default";

			// A missing or non-numeric IndexingType leaves IndexType null. A number outside the
			// enum prints as its digits.
			int indexingType;
			var indexingTypeString = Options.ValueOrDefault("IndexingType");
			if (int.TryParse(indexingTypeString, out indexingType))
			{
				var indexingTypeEnum = (Constants.SummaryType) indexingType;
				IndexType = indexingTypeEnum.ToString();
			}
		}
	}
}
