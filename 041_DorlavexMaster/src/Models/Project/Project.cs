/*
 * Holds a whole project design (streams, dimensions, measures, properties, periods, options and
 * change logs) and converts it to and from JSON or XML. After JSON deserialization, an
 * OnDeserialized hook rebuilds the object references JSON does not store: parent and child
 * dimensions, each mapping's DataItem, the properties' mapping lists and a flag on each stream
 * data item. Query methods gather the data items and the source item IDs and table names that
 * streams and dimensions use. Another group assigns, clears or regenerates GlobalID Guids across
 * dimensions, dimension properties, measures, project properties and streams. Index type and date
 * format lookups read Options and a static table.
 */
using Newtonsoft.Json;
using Dorlavex.Database;
using static Dorlavex.Database.Constants;
using CSharpFunctionalExtensions;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using static Dorlavex.Master.Models.Project.DateTimeStyle;

namespace Dorlavex.Master.Models.Project
{
	public class Project : IProject
	{
		/// <summary>
		/// Returns the static style-to-format table defined at the end of the class, so every
		/// Project shares the same dictionary instance.
		/// </summary>
		public static IDictionary<DateTimeStyle, string> SupportedDateTimeFormats => __supportedDateTimeFormats;

		[JsonProperty("changeLogs")]
		public List<ChangeLog> ChangeLogs { get; set; }

        [JsonProperty("dateFields")]
        public List<DateField> DateFields { get; set; }

        [JsonProperty("dimensions")]
        public List<Dimension> Dimensions { get; set; }

		public bool HasBudgetData
        {
            get
            {
                // An empty Streams list gives false.
                return Streams.Any(stream => stream.HasBudgetDataItems);
            }
        }

        [JsonProperty("measures")]
        public List<Measure> Measures { get; set; }

        [JsonProperty("options")]
        [XmlIgnore]
        public Dictionary<string, string> Options { get; set; }

        [JsonProperty("periods")]
        public List<Period> Periods { get; set; }

        [JsonProperty("properties")]
        public List<Property> Properties { get; set; }

		[JsonProperty("rollingHistoryConfiguration")]
		public RollingHistoryConfiguration RollingHistoryConfiguration { get; set; } = new RollingHistoryConfiguration();

        [JsonProperty("schemaVersion")]
        //Defaults to 1 because that's when we introduced it.
        public int SchemaVersion { get; set; } = 1;


        [JsonProperty("streams")]
        public StreamsList Streams { get; set; }

        private const string SUPPRESS_EMPTY_DIMENSIONS_AND_STREAMS_OPTION = "SuppressEmptyDimensionsAndStreams";

        /// <summary>
        /// Reads the option as a boolean. A missing key, or text that bool.TryParse rejects such as
        /// "yes", gives false, while "true" or "False" parse in any letter case.
        /// </summary>
        [JsonIgnore]
        public bool SuppressEmptyDimensionsAndStreams
        {
            get
            {
                bool suppress = false;
                bool hasKey = Options.ContainsKey(SUPPRESS_EMPTY_DIMENSIONS_AND_STREAMS_OPTION);
                bool isValuePresent = hasKey
                                      && bool.TryParse(Options[SUPPRESS_EMPTY_DIMENSIONS_AND_STREAMS_OPTION], out suppress);
                if (hasKey && isValuePresent)
                    return suppress;
	            return false;
            }
        }

        /// <summary>
        /// Every collection starts empty so the queries below can enumerate without null checks;
        /// Newtonsoft runs this constructor before filling properties, so lists absent from the
        /// input stay empty.
        /// </summary>
        public Project()
        {
            Dimensions = new List<Dimension>();
            Measures = new List<Measure>();
            Periods = new List<Period>();
            Properties = new List<Property>();
            Streams = new StreamsList();
            Options = new Dictionary<string, string>();
            ChangeLogs = new List<ChangeLog>();
	        RollingHistoryConfiguration = new RollingHistoryConfiguration();
        }

        /// <summary>
        /// Returns whether this <see cref="Project"/> has the given <paramref name="ids"/> set as SyncItems or not.
        /// </summary>
        /// <param name="ids">
        /// The IDs of the datasets you wish to check.
        /// </param>
        /// <returns>
        /// Whether the <paramref name="ids"/> are used or not.
        /// </returns>
        public bool ContainsSyncItems(IEnumerable<int> ids) =>
            FetchSourceItemTableNamesInUse().Any(x => ids.Contains(x.Key));

        /// <summary>
        /// Fetches the names of the source item tables used in a project.
        /// </summary>
        /// <returns>
        /// A key value par in the format (ID, TableName).
        /// </returns>
        public IEnumerable<KeyValuePair<int, string>> FetchSourceItemTableNamesInUse()
        {
            // Stream data items are added before dimension data items, so pairs come out in that
            // order.
            var syncItemsInUse = new List<KeyValuePair<int, string>>();
            // Streams whose DataItems list is null are skipped, and each item contributes its id
            // paired with its tableName.
            foreach (DataItems item in Streams.Where(x => x.DataItems != null).SelectMany(s => s.DataItems))
            {
                syncItemsInUse.AddUnique(new KeyValuePair<int, string>(item.id, item.tableName));
            }

            foreach (var item in Dimensions.Where(x => x.DataItems != null).SelectMany(s => s.DataItems))
            {
                syncItemsInUse.AddUnique(new KeyValuePair<int, string>(item.id, item.tableName));
            }
            return syncItemsInUse;
        }

		/// <summary>
		/// Get the Data Items used in the project
		/// </summary>
		/// <returns></returns>
		public IEnumerable<DataItems> GetDataItemsInUse()
		{
			// Union yields an item found in both a stream and a dimension only once, using
			// DataItems' equality; the null filter removes null entries inside the lists, and
			// ToList materializes the result.
			return Streams.SelectMany(s => s.DataItems)
				.Union(Dimensions.SelectMany(d => d.DataItems))
				.Where(di => di != null)
				.ToList();
		}

		/// <summary>
		/// Gets the Stream(s) using the provided <see cref="DataItems"/> ID.
		/// </summary>
		/// <param name="itemID"></param>
		/// <returns></returns>
		public List<Stream> GetStreamsUsingItem(int itemID)
        {
            // Streams with a null DataItems list are skipped through ?.; e.g. itemID 7 returns
            // every stream listing an item whose id is 7, and an empty list when none does.
            return Streams.Where(s => s.DataItems?.Find(d => d.id == itemID) != null).ToList();
        }

        /// <summary>
        /// Fetches the IDs of the SyncItems used in a project.
        /// </summary>
        /// <returns>
        /// A list of IDs representing the synchronised items used within a <see cref="Project"/>.
        /// </returns>
        public IEnumerable<int> SyncItemIDsInUse() =>
            FetchSourceItemTableNamesInUse().Select(kv => kv.Key);

        /// <summary>
        /// Fetches the SQL table names of the SyncItems used in a project.
        /// </summary>
        /// <returns>
        /// A list representing the SQL table names of the synchronised items used within a <see cref="Project"/>.
        /// </returns>
        public IEnumerable<string> SyncItemSqlNamesInUse() =>
            FetchSourceItemTableNamesInUse().Select(kv => kv.Value);

        /// <summary>
        /// Newtonsoft calls this once the object is filled from JSON. Dimensions' IDs, ParentIDs
        /// and IsParent flags must already be loaded, because the child linking and the budget flag
        /// both compare against them.
        /// </summary>
        [OnDeserialized()]
        internal void NavigationReferencesConstruction(StreamingContext context)
        {
            LinkUpChildDimensions();
            LinkUpMappingsToTheirDataItems();

            LinkUpStreamPropertiesMappings();
            LinkUpDimensionsPropertiesMappings();

            SetBudgetDataItems();
        }

        /// <summary>
        /// Assign <see cref="Mapping"/>s to the right <see cref="Property"/>.
        /// </summary>
        /// <param name="properties">
        /// The list of <see cref="Property"/>s that may contain some of the <see cref="Mapping"/>s found.
        /// </param>
        /// <param name="dataItem">
        /// The <see cref="DataItems"/> object to be scanned for <see cref="Mapping"/>s.
        /// </param>
        static void AssignPropertiesMappings(IEnumerable<Property> properties, DataItems dataItem)
        {
            // Only mappings of type "Property" are considered; a mapping whose LinkID matches no
            // property stays unattached, and if several properties share an ID only the first
            // receives the mapping.
            foreach (var mapping in dataItem.mappings.Where(mapping => mapping.Type == "Property"))
            {
                Property property = properties.FirstOrDefault(prop => prop.ID == mapping.LinkID);
                if (property != null)
                {
                    property.Mappings.Add(mapping);
                }
            }
        }

        void LinkUpChildDimensions()
        {
            // Each parent gets a fresh ChildDimensions list, replacing any earlier one. Its
            // children are the non-parent dimensions whose ParentID equals its ID, and each
            // child's ParentDimension is pointed back at it.
            foreach (Dimension parentDimension in Dimensions.Where(d => d.IsParent))
            {
                parentDimension.ChildDimensions = new List<Dimension>();
                foreach (var child in Dimensions.Where(d => !d.IsParent && d.ParentID == parentDimension.ID))
                {
                    parentDimension.ChildDimensions.Add(child);
                    child.ParentDimension = parentDimension;
                }
            }
        }

        void LinkUpDimensionsPropertiesMappings()
        {
            foreach (var dimension in Dimensions)
            {
                // Dimension properties take mappings only from their own dimension's data items,
                // so LinkIDs are matched within that dimension.
                foreach (var dataItem in dimension.DataItems)
                {
                    AssignPropertiesMappings(dimension.Properties, dataItem);
                }
            }
        }

        void LinkUpMappingsToTheirDataItems()
        {
            // Union visits a data item shared by a stream and a dimension once; each mapping then
            // points back at its owning data item, which Mapping.CloneTo requires or it throws.
            foreach (var dataItem in Streams.SelectMany(s => s.DataItems).Union(Dimensions.SelectMany(d => d.DataItems)))
            {
                foreach (var mapping in dataItem.mappings)
                {
                    mapping.DataItem = dataItem;
                }
            }
        }

        void LinkUpStreamPropertiesMappings()
        {
            // Stream data items feed the project-level Properties list, while dimension data items
            // feed each dimension's own properties.
            foreach (var dataItem in Streams.SelectMany(s => s.DataItems))
            {
                AssignPropertiesMappings(Properties, dataItem);
            }
        }

        void SetBudgetDataItems()
        {
            foreach (DataItems dataItem in Streams.SelectMany(stream => stream.DataItems))
            {
                // A stream data item is flagged when any of its "Dimension" mappings has a LinkID
                // equal to the ID of a non-parent dimension. E.g. LinkID 5 with dimension 5 not a
                // parent gives true; if dimension 5 is a parent, or no dimension has ID 5, it
                // gives false.
                var mappedToParentDimension =
                    dataItem.mappings
                        .Any(mapping =>
                            mapping.Type == "Dimension" &&
                            Dimensions.Any(dim =>
                                dim.ID == mapping.LinkID &&
                                !dim.IsParent
                            )
                        );

                dataItem.IsMappedToAChildDimension = mappedToParentDimension;
            }
        }

        public bool HasMissingEntityIdentifiers
        {
            get
            {
                // True as soon as any dimension, dimension property, measure, project property or
                // stream lacks a GlobalID; false when all have one, including when every
                // collection is empty.
                if (
                    !Dimensions.Any(d => !d.GlobalID.HasValue) &&
                    !Dimensions.SelectMany(d => d.Properties).Any(dp => !dp.GlobalID.HasValue) &&
                    !Measures.Any(m => !m.GlobalID.HasValue) &&
                    !Properties.Any(p => !p.GlobalID.HasValue) &&
                    !Streams.Any(s => !s.GlobalID.HasValue)
                )
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Gives new random Guids only to null GlobalIDs and keeps existing ones; afterwards
        /// HasMissingEntityIdentifiers is false, since it checks these same five groups.
        /// </summary>
        public void SetMissingEntityIdentifiers()
        {
            foreach (Dimension dimension in Dimensions)
            {
                if (dimension.GlobalID == null)
                {
                    dimension.GlobalID = Guid.NewGuid();
                }
            }

            foreach (Property dimensionProperty in Dimensions.SelectMany(d => d.Properties))
            {
                if (dimensionProperty.GlobalID == null)
                {
                    dimensionProperty.GlobalID = Guid.NewGuid();
                }
            }

            foreach (Measure measure in Measures)
            {
                if (measure.GlobalID == null)
                {
                    measure.GlobalID = Guid.NewGuid();
                }
            }

            foreach (Property masterProperty in Properties)
            {
                if (masterProperty.GlobalID == null)
                {
                    masterProperty.GlobalID = Guid.NewGuid();
                }
            }

            foreach (Stream stream in Streams)
            {
                if (stream.GlobalID == null)
                {
                    stream.GlobalID = Guid.NewGuid();
                }
            }
        }

        /// <summary>
        /// Clears GlobalID on the same five groups; the GlobalIds on mappings, which CloneTo copies
        /// from properties, are left unchanged.
        /// </summary>
        public void RemoveEntityIdentifiers()
        {
            foreach (Dimension dimension in Dimensions)
            {
                dimension.GlobalID = null;
            }

            foreach (Property dimensionProperty in Dimensions.SelectMany(d => d.Properties))
            {
                dimensionProperty.GlobalID = null;
            }

            foreach (Measure measure in Measures)
            {
                measure.GlobalID = null;
            }

            foreach (Property masterProperty in Properties)
            {
                masterProperty.GlobalID = null;
            }

            foreach (Stream stream in Streams)
            {
                stream.GlobalID = null;
            }
        }

        public void RefreshEntityIdentifiers()
        {
            // Clearing must come first so that SetMissingEntityIdentifiers issues a new Guid to
            // every entity; in the reverse order nothing would be regenerated and every identifier
            // would end up null.
            RemoveEntityIdentifiers();
            SetMissingEntityIdentifiers();
        }

        public static Project FromString(string rawString)
        {
            // Uses Newtonsoft defaults, so NavigationReferencesConstruction runs before the
            // project is returned; the JSON text "null" gives null.
            var project = JsonConvert.DeserializeObject<Project>(rawString);
            return project;
        }

        public static Project FromXml(string xml)
        {
            // The text is encoded as UTF-8 bytes and read by an XmlSerializer for Project; Options
            // is marked XmlIgnore and is not read.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                var xmlSerializer = new XmlSerializer(typeof(Project));
                var project = (Project)xmlSerializer.Deserialize(memoryStream);
                return project;
            }
        }


        public static List<Period> GetStandardPeriodTypes()
        {
            // A new list is built on each call, so callers may change it; the ids -1, -2 and -3
            // make IsCustom false for all three types.
            return new List<Period>
            {
                new Period
                {
                    name = "Day",
                    quantity = 31,
                    id = -1,
                    depth = 3,
                },
                new Period
                {
                    name = "Month",
                    moving = 12,
                    id = -2,
                    depth = 3,
                },
                new Period
                {
                    name = "Year",
                    id = -3,
                    depth = 3,
                },
            };
        }

        public override string ToString()
        {
            // Produces the JSON that FromString reads. JsonIgnore members such as
            // SuppressEmptyDimensionsAndStreams are left out, while the getter-only HasBudgetData
            // and HasMissingEntityIdentifiers are written.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns the index type that should be created for the given Design.
        /// </summary>
        /// <param name="defaultIndexType"></param>
        /// <returns></returns>
        public SummaryType GetDesignIndexType(SummaryType defaultIndexType)
        {
            // Looks up the indexing option, parses it as an int and casts it to SummaryType; when
            // any step yields no value, defaultIndexType is returned.
            return Options.MaybeGet(DesignOptions.IndexingTypeOption)
                .Bind(s => s.MaybeParseInt())
                .Map(i => (SummaryType)i)
                .GetValueOrDefault(defaultIndexType);
        }

        /// <summary>
        /// ForceColumnStoreIndexing overrides the design option; otherwise the design option
        /// applies, with Basic as the fallback.
        /// </summary>
        public SummaryType GetBuildIndexType(DatabaseFeatures databaseFeatures) =>
            databaseFeatures.ForceColumnStoreIndexing
                ? SummaryType.Columnstore
                : GetDesignIndexType(defaultIndexType: SummaryType.Basic);

        #region DateTimeFormat

        /// <summary>
        /// Transforms the datetime enum value into a supported dorlavex datetime format
        /// </summary>
		private static readonly IDictionary<DateTimeStyle, string> __supportedDateTimeFormats =
			new Dictionary<DateTimeStyle, string>
			{
				{ Default, "mon dd yyyy hh:miAM" },
				{ US, "mm/dd/yy"},
				{ USWithCentury, "mm/dd/yyyy" },
				{ ANSI, "yy.mm.dd" },
				{ ANSIWithCentury, "yyyy.mm.dd" },
				{ BritishOrFrench, "dd/mm/yy" },
				{ BritishOrFrenchWithCentury, "dd/mm/yyyy" },
				{ German, "dd.mm.yy" },
				{ GermanWithCentury, "dd.mm.yyyy" },
				{ Italian, "dd-mm-yy" },
				{ ItalianWithCentury, "dd-mm-yyyy" },
				{ Canada, "dd-mon-yy" },
				{ CanadaWithCentury, "dd-mon-yyyy" },
				{ ISO, "yymmdd" },
				{ ISOWithCentury, "yyyymmdd" },
				{ USA, "mm-dd-yy" },
				{ USAWithCentury, "mm-dd-yyyy" },
				{ Japan, "yy/mm/dd (yy-mm-dd)" },
				{ JapanWithCentury, "yyyy/mm/dd" },
				{ ODBCCanonical, "yyyy-mm-dd" },
				{ ODBCCanonicalWithMilliseconds, "yyyy-mm-dd hh:mi:ss.mmm" },
				{ ISO8601, "yyyy-mm-ddThh:mi:ss.mmm" },
				{ ISO8601WithTimezone, "yyyy-mm-ddThh:mi:ss.mmmZ" },
			};

		#endregion
    }
}
