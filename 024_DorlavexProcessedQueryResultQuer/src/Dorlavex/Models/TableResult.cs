/*
 * Builds the JSON grid model that a table query returns, serialised with Newtonsoft.Json
 * attributes. TableResult holds columns, header rows, data rows, optional row keys and paging
 * values. It has three kinds of column. A plain Column is built straight from a DataTable. A
 * PropertyColumn is matched through the nested Property class to database metadata or to a custom
 * view property. A MeasureColumn takes its variance type, group and title from the query's view
 * mode and variance streams. FromDataTable copies one page of DataTable rows into string values,
 * and further methods merge results, clone them or insert error rows.
 */
using Newtonsoft.Json;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.Models.Utilities;
using Dorlavex.ProcessedQueryResult;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnProcessing;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.CustomCalculatedTotal;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links;
using Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using Dorlavex.Database.Metadata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.Extensions;
using Dorlavex.MultiLingual.LanguageResources;


namespace Dorlavex.Models
{
    /// <summary>
    /// Holds one page of grid output: the column list, header rows, data rows, optional row keys
    /// and the paging values echoed back from the request. The constructor creates the public
    /// lists, and each read of an ITableResult member builds a new interface-typed list over them.
    /// </summary>
    public class TableResult : ITableResult
    {
        /// <summary>
        /// Describes one grid column, identified by its DataColumn's ColumnName. When a QueryXml is
        /// supplied, its name, group and title come from that name: it is split on '|', and text
        /// marked with '~~' is translated. Otherwise they are set directly.
        /// </summary>
        public class Column : IColumn
        {
            /// <summary>
            /// Resolves a result column to either a database metadata property or a custom property
            /// from the query view, never both: customProperty is only looked up when no metadata
            /// property matched.
            /// </summary>
            public class Property
            {
                /// <summary>
                /// Set only for a dimension column whose title has no metadata match; found by name
                /// in the view's property list for that dimension.
                /// </summary>
                private QueryXml.Property customProperty;
                private Dorlavex.Database.Metadata.Property metadataProperty;
                private QueryXml queryXml;

                /// <summary>
                /// With no dimension, matches transaction properties by title; with a dimension,
                /// matches that dimension's properties by title. SingleOrDefault throws when two
                /// properties share the title.
                /// </summary>
                public Property(DataColumn dataColumn, QueryXml queryXml, Dorlavex.Database.Metadata.Dimension metadataDimension, DatabaseMetadata databaseMetadata)
                {
                    this.queryXml = queryXml;

                    if (metadataDimension == null)
                    {
                        metadataProperty = databaseMetadata.TransactionProperties.SingleOrDefault(x => x.Title == dataColumn.ColumnName);

                        // Only transaction queries get the second lookup. For other queries
                        // without a dimension, an unmatched column ends with neither property set,
                        // so HasValue is false.
                        if (metadataProperty == null && queryXml.IsTransaction())
                        {
                            //Match any possibility where the dimension is specified blank with the XML Property Dimension but its actually the code dimension.
                            metadataProperty = GetAlternatelyNamedDimensionProperty(queryXml, dataColumn, databaseMetadata);
                        }
                    }
                    else
                    {
                        metadataProperty = metadataDimension.Properties.SingleOrDefault(p => p.Title == dataColumn.ColumnName);

                        if (metadataProperty == null)
                        {
                            // A null PropertyLists, or a null Properties on the matching list,
                            // leaves customProperty null through the ?. chain. FirstOrDefault
                            // takes the first list for the dimension and the first property with
                            // that name.
                            customProperty = queryXml.View.PropertyLists?.FirstOrDefault(y => y.Dimension == metadataDimension.Name)?.Properties?.FirstOrDefault(x => x.Name == dataColumn.ColumnName);
                        }
                    }
                }

                /// <summary>
                /// Custom properties carry no metadata type. They report Text for nesting queries
                /// that are not finance, Number for finance queries with user finance levels, and
                /// null otherwise. Metadata-backed properties report their metadata type name in
                /// every branch.
                /// </summary>
                public string DataType
                {
                    get
                    {
                        if (queryXml.IsNesting() && !queryXml.IsFinance())
                        {
                            return IsCustom ? Dorlavex.Database.Metadata.Property.DataType.Text.ToString() : metadataProperty?.Type.ToString();
                        }
                        else if (queryXml.IsFinance() && queryXml.HasUserFinanceLevels())
                        {
                            return IsCustom ? Dorlavex.Database.Metadata.Property.DataType.Number.ToString() : metadataProperty?.Type.ToString();
                        }
                        else
                        {
                            return metadataProperty?.Type.ToString();
                        }
                    }
                }

                /// <summary>
                /// True when either lookup in the constructor succeeded.
                /// </summary>
                public bool HasValue { get { return metadataProperty != null || customProperty != null; } }
                public bool IsCustom { get { return customProperty != null; } }
                /// <summary>
                /// Custom properties are never hidden here, as only metadata carries the flag.
                /// </summary>
                public bool IsHidden { get { return metadataProperty != null && metadataProperty.IsHidden; } }

                /// <summary>
                /// Custom and unmatched properties get a new empty list rather than null, so
                /// callers can count or iterate without a check.
                /// </summary>
                public IList<TableResult.Link> GetLinks(IPropertyColumnLinksGenerator linksGenerator)
                {
                    if (metadataProperty == null)
                    {
                        return new List<TableResult.Link>();
                    }
                    return linksGenerator.GetLinks(metadataProperty);
                }

                /// <summary>
                /// Null for custom or unmatched properties; PropertyColumn passes this straight to
                /// its Format setter.
                /// </summary>
                public string GetFormat()
                {
                    return metadataProperty?.Format;
                }
            }

            /// <summary>
            /// Level reported when no level number was given.
            /// </summary>
            protected const int DEFAULT_LEVEL = 1;
            /// <summary>
            /// When set, AppendTo reports this column's ID in preference to appendToColumnID.
            /// </summary>
            protected TableResult.Column appendToColumn = null;
            protected DataColumn dataColumn = null;
            /// <summary>
            /// First '|' segment of the column name, or null when the name has no '|';
            /// MeasureColumn.Group also reads it.
            /// </summary>
            protected string groupFromDataColumnName = null;
            /// <summary>
            /// Dimension of the view level at levelNumber, filled by InitLevelDimension.
            /// </summary>
            protected string levelDimension = null;
            protected int? levelNumber = null;
            protected QueryXml queryXml = null;
            /// <summary>
            /// The column name with its group segment removed, still carrying any '~~' markers;
            /// Name strips them and Title translates them.
            /// </summary>
            protected string rawTitleFromDataColumnName = null;
            private string appendToColumnID = null;

            private string dataType = null;

            private string format;
            private string group = null;
            private bool isHidden = false;
            private TableResult.Column mergedWithColumn = null;
            private string name = null;
            private string overridingTitle = null;

            /// <summary>
            /// Leaves every field at its default, including a null dataColumn.
            /// </summary>
            public Column()
            {
            }

            /// <summary>
            /// Used by FromDataTable: with no query the group stays null and Name is the raw
            /// ColumnName.
            /// </summary>
            public Column(DataColumn dataColumn)
            {
                this.dataColumn = dataColumn;

                name = GetName();
            }

            /// <summary>
            /// Order matters here. this(dataColumn) sets a provisional name before queryXml is
            /// known, and then the fields are stored. SplitDataColumnName must run before name and
            /// group are recomputed from its output, and InitLevelDimension needs queryXml.
            /// IsMeasure is a runtime type test, so it is already true here while a MeasureColumn
            /// is being built.
            /// </summary>
            protected Column(DataColumn dataColumn, QueryXml queryXml, int? levelNumber = null) : this(dataColumn)
            {
                this.queryXml = queryXml;
                this.levelNumber = levelNumber;

                SplitDataColumnName();
                InitLevelDimension();

                name = GetName();
                group = GetGroup(groupFromDataColumnName);

                if (IsMeasure)
                {
                    CustomCalculatedTotal = DetermineCustomCalculatedTotalForColumn.ForDataColumnWithQuery(dataColumn, queryXml);
                }
            }

            [JsonProperty("columnDescription")]
            public ColumnDescription ColumnDescription { get; set; }

            [JsonIgnore]
            public IList<Link> Links { get; set; } = new List<Link>();

            /// <summary>
            /// A column reference set by SetAppendTo(Column) wins over an ID set by
            /// SetAppendTo(string); null when neither was given.
            /// </summary>
            [JsonProperty("appendTo")]
            public string AppendTo
            {
                get
                {
                    return appendToColumn != null ? appendToColumn.ID : appendToColumnID;
                }
            }

            /// <summary>
            /// Group and title joined by '|', or the title alone when there is no group: group
            /// "Actual" and title "Sales" give "Actual|Sales". ToPresentationCustomColumn uses it
            /// for header and append-to matching.
            /// </summary>
            [JsonIgnore]
            public string CustomColumnHeader
            {
                get
                {
                    return (Group ?? string.Empty) + (Group != null ? "|" : string.Empty) + Title;
                }
            }

            /// <summary>
            /// Setting the type recomputes FormatDecimalPlaces, which only gets a value for
            /// DATATYPE_NUMBER.
            /// </summary>
            [JsonProperty("dataType")]
            public string DataType
            {
                get
                {
                    return dataType;
                }

                set
                {
                    dataType = value;

                    UpdateFormatDecimalPlaces();
                }
            }

            /// <summary>
            /// Also recomputes FormatDecimalPlaces, so setting DataType and Format in either order
            /// leaves it consistent with both.
            /// </summary>
            [JsonProperty("format")]
            public string Format
            {
                get
                {
                    return format;
                }

                set
                {
                    format = value;

                    UpdateFormatDecimalPlaces();
                }
            }

            /// <summary>
            /// Decimal places implied by Format for number columns, null for every other type; see
            /// UpdateFormatDecimalPlaces.
            /// </summary>
            [JsonIgnore]
            public int? FormatDecimalPlaces { get; set; }

            [JsonProperty("columnGroup")]
            public virtual string Group
            {
                get
                {
                    return group;
                }
            }

            [JsonProperty("momentName")]
            public virtual string MomentName { get; set; }

            /// <summary>
            /// Serialised in place of Links, which is kept out of the JSON.
            /// </summary>
            [JsonProperty("hasLinks")]
            public bool HasLinks
            {
                get
                {
                    return Links != null && Links.Count > 0;
                }
            }

            [JsonIgnore]
            public virtual bool HideTitle { get; set; }

            /// <summary>
            /// The raw DataColumn name, including any group segment and '~~' markers;
            /// PropertyColumn prefixes a level number.
            /// </summary>
            [JsonProperty("id")]
            public virtual string ID { get { return dataColumn.ColumnName; } }

            [JsonProperty("isDerived")]
            public bool IsDerived { get; set; }

            [JsonProperty("isForecast")]
            public bool IsForecast { get; set; }

            [JsonProperty("isHidden")]
            public bool IsHidden
            {
                get
                {
                    return isHidden;
                }

                set
                {
                    isHidden = value;
                }
            }

            /// <summary>
            /// Both flags are type tests, so they follow the runtime class; a plain Column is
            /// neither measure nor property.
            /// </summary>
            [JsonProperty("isMeasure")]
            public bool IsMeasure
            {
                get
                {
                    return this is MeasureColumn;
                }
            }

            [JsonProperty("isProperty")]
            public bool IsProperty
            {
                get
                {
                    return this is PropertyColumn;
                }
            }

            /// <summary>
            /// Level number given at construction, or DEFAULT_LEVEL (1) when none; MeasureColumn
            /// always returns 1.
            /// </summary>
            [JsonProperty("level")]
            public virtual int Level
            {
                get
                {
                    return levelNumber.GetValueOrDefault(DEFAULT_LEVEL);
                }
            }

            [JsonProperty("mergedWith")]
            public string MergedWith
            {
                get
                {
                    return mergedWithColumn != null ? mergedWithColumn.ID : null;
                }
            }

            [JsonProperty("name")]
            public virtual string Name { get { return name; } }

            [JsonProperty("subTitle")]
            public string Subtitle { get; set; }

            /// <summary>
            /// Chosen in order: a single space when HideTitle is set, then a title from SetTitle,
            /// then a Caption that differs from ColumnName. After that comes the translated raw
            /// title when a query is known, and finally Name.
            /// </summary>
            [JsonProperty("title")]
            public virtual string Title
            {
                get
                {
                    if (HideTitle)
                    {
                        return " ";
                    }

                    if (overridingTitle != null)
                    {
                        return overridingTitle;
                    }
                    else if (dataColumn.Caption != dataColumn.ColumnName)
                    {
                        return dataColumn.Caption;
                    }
                    else if (queryXml != null)
                    {
                        // Null when the raw title is blank, since PassThroughEvaluateAndTranslate
                        // returns null for whitespace.
                        return PassThroughEvaluateAndTranslate(rawTitleFromDataColumnName);
                    }

                    return Name;
                }
            }

            [JsonProperty("customCalculatedTotal")]
            public ColumnTotalOption CustomCalculatedTotal { get; set; }

            [JsonProperty("isVariance")]
            public bool IsVariance { get; set; }

            [JsonProperty("isVariancePercent")]
            public bool IsVariancePercent { get; set; }

            /// <summary>
            /// Does nothing without a level number; with one, queryXml must already be set. Public,
            /// and also called from the protected constructor after queryXml is stored.
            /// </summary>
            public void InitLevelDimension()
            {
                if (!levelNumber.HasValue)
                {
                    return;
                }

                levelDimension = queryXml.View.Levels.GetDimensionByLevelNumber(levelNumber.Value);
            }

            public string GetLevelDimension()
            {
                return levelDimension;
            }

            public void MergeWithColumn(TableResult.Column column)
            {
                mergedWithColumn = column;
            }

            public void SetAppendTo(TableResult.Column column)
            {
                appendToColumn = column;
            }

            /// <summary>
            /// Blank IDs are ignored and keep any ID already stored.
            /// </summary>
            public void SetAppendTo(string columnID)
            {
                if (string.IsNullOrWhiteSpace(columnID))
                {
                    return;
                }

                appendToColumnID = columnID;
            }

            public void SetGroup(string group)
            {
                this.group = group;
            }

            /// <summary>
            /// A null title clears the override and brings back the derived title.
            /// </summary>
            public void SetTitle(string title)
            {
                overridingTitle = title;
            }

            /// <summary>
            /// Text without '~~' passes through unchanged, and blank text becomes null. Marked text
            /// goes to ValueTranslator.EvaluateAndTranslate; for finance queries it first passes
            /// through VarianceStreamColumnNameReplacer with the query.
            /// </summary>
            protected string PassThroughEvaluateAndTranslate(string value)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }
                else if (value.Contains("~~"))
                {
                    string outputValue = value;
                    if (queryXml != null && queryXml.IsFinance())
                    {
                        outputValue = Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns.VarianceStreamColumnNameReplacer.Replace(value, queryXml);
                    }

                    return ValueTranslator.EvaluateAndTranslate(outputValue);
                }
                else
                {
                    return value;
                }
            }

            /// <summary>
            /// Removes every '~~' marker, so "~~Sales~~" becomes "Sales"; null or unmarked text is
            /// returned as is.
            /// </summary>
            protected string StripPlaceholders(string value)
            {
                if (value == null || !value.Contains("~~"))
                {
                    return value;
                }
                else
                {
                    return value.Replace("~~", string.Empty);
                }
            }

            /// <summary>
            /// A null group stays null; any other group text goes through the same '~~' translation
            /// as titles.
            /// </summary>
            private string GetGroup(string groupValue)
            {
                if (groupValue == null)
                {
                    return null;
                }

                return PassThroughEvaluateAndTranslate(groupValue);
            }


            /// <summary>
            /// moment must not be null, since Contains is called on it; only '~~'-marked text is
            /// translated.
            /// </summary>
            public void SetMomentName(string moment)
            {
                if (moment.Contains("~~"))
                {
                    MomentName = ValueTranslator.EvaluateAndTranslate(moment);
                }
                else
                {
                    MomentName = moment;
                }
            }


            /// <summary>
            /// Before SplitDataColumnName runs, rawTitleFromDataColumnName is null and the name is
            /// the full ColumnName. Afterwards it is the title part with markers stripped, so
            /// "Actual|~~Sales~~" yields "Sales".
            /// </summary>
            private string GetName()
            {
                if (rawTitleFromDataColumnName == null)
                {
                    return dataColumn.ColumnName;
                }
                else
                {
                    return StripPlaceholders(rawTitleFromDataColumnName);
                }
            }

            /// <summary>
            /// A name without '|' becomes the raw title with no group. Otherwise the first segment
            /// becomes the group and the remaining segments are joined with '|' again, so
            /// "Actual|Sales|Q1" gives group "Actual" and raw title "Sales|Q1".
            /// </summary>
            private void SplitDataColumnName()
            {
                if (!dataColumn.ColumnName.Contains("|"))
                {
                    rawTitleFromDataColumnName = dataColumn.ColumnName;
                    return;
                }

                var splitDataColumnName = dataColumn.ColumnName.Split('|');

                groupFromDataColumnName = splitDataColumnName.First();
                rawTitleFromDataColumnName = splitDataColumnName.Skip(1).Join("|");
            }

            /// <summary>
            /// Formats 0.111111 and 0 and counts the '1' characters in each; the difference is the
            /// number of decimal places shown. With no Format both use plain ToString, so 0.111111
            /// gives 6.
            /// </summary>
            private void UpdateFormatDecimalPlaces()
            {
                // Cleared first so that a type other than number leaves no stale value.
                FormatDecimalPlaces = null;

                if (DataType == DATATYPE_NUMBER)
                {
                    var rawZeroValue = 0d.ToString();
                    var formatOneValue = 0.111111.ToString();

                    if (!string.IsNullOrEmpty(Format))
                    {
                        rawZeroValue = 0d.ToString().ToDouble().ToString(Format);
                        formatOneValue = 0.111111.ToString().ToDouble().ToString(Format);
                    }

                    //Assuming format "#,#0.000" the following would return 3 to represent 3 decimal places.
                    FormatDecimalPlaces = formatOneValue.ToCharArray().Count(c => c == '1') - rawZeroValue.ToCharArray().Count(c => c == '1');
                }
            }
        }

        /// <summary>
        /// Column backed by a property resolved through Column.Property, carrying that property's
        /// type, format and hidden flag, and marked when it is a code column.
        /// </summary>
        public class PropertyColumn : Column
        {
            public PropertyColumn()
            {
            }

            /// <summary>
            /// DataType is set before Format, and each setter recomputes FormatDecimalPlaces, so
            /// the final value reflects both. A null associatedProperty leaves DataType and Format
            /// null and keeps IsHidden unchanged. IsCode is tested against Name, which has the
            /// group segment and '~~' markers removed.
            /// </summary>
            public PropertyColumn(DataColumn dataColumn, QueryXml queryXml, Column.Property associatedProperty, int? levelNumber = null) : base(dataColumn, queryXml, levelNumber)
            {
                AssociatedProperty = associatedProperty;
                DataType = associatedProperty?.DataType;
                IsHidden = associatedProperty?.IsHidden ?? IsHidden;
                Format = associatedProperty?.GetFormat();
                IsCode = IsCodeColumn(Name, queryXml);
            }

            [JsonIgnore]
            public Column.Property AssociatedProperty { get; private set; }

            public override string Group
            {
                get
                {
                    return base.Group;
                }
            }

            /// <summary>
            /// Columns built with a level number get IDs such as "2|Code" for level 2, so the same
            /// property on different levels keeps distinct IDs.
            /// </summary>
            public override string ID
            {
                get
                {
                    if (!levelNumber.HasValue)
                    {
                        return base.ID;
                    }
                    else
                    {
                        return string.Format("{0}|{1}", levelNumber.Value, dataColumn.ColumnName);
                    }
                }
            }

            [JsonProperty("isCode")]
            public virtual bool IsCode { get; set; }

            /// <summary>
            /// A column named exactly "Code" always counts. For transaction queries, so does a name
            /// equal to the code column name that TableResultUtilities builds for any view
            /// transaction property named "Code" that has a dimension.
            /// </summary>
            private static bool IsCodeColumn(string columnName, QueryXml queryXml)
            {
                if (columnName == "Code")
                {
                    return true;
                }
                else if (queryXml.IsTransaction())
                {
                    return queryXml.View.TransactionProperties
                                        .Where(tp => tp.Name == "Code" && tp.Dimension != null)
                                        .Any(tp =>
                                        {
                                            return TableResultUtilities.GetCodeColumnNameWithDimension(tp.Name, tp.Dimension) == columnName;
                                        });
                }
                return false;
            }
        }

        /// <summary>
        /// Measure column whose MeasureColumnType, worked out by GetMeasureColumnType, drives its
        /// variance flags and, in stream modes, its group and title.
        /// </summary>
        public class MeasureColumn : Column, IMeasureColumn
        {
            public enum MeasureColumnType
            {
                Plain = 0,
                PlainVariance = 1,
                PercentageVariance = 2,
                TargetPercent = 3,
                Percentage = 4,
            }

            /// <summary>
            /// Variance marker strings shared with GetMeasureColumnType and removed from names by
            /// StripVarianceIndicator.
            /// </summary>
            private static string PERCENT_VARIANCE_WITH_PLACEHOLDERS = GetMeasureColumnType.PERCENT_VARIANCE_WITH_PLACEHOLDERS;
            private static string TARGET_PERCENT_WITH_PLACEHOLDERS = GetMeasureColumnType.TARGET_PERCENT_WITH_PLACEHOLDERS;
            private static string VARIANCE_WITH_PLACEHOLDERS = GetMeasureColumnType.VARIANCE_WITH_PLACEHOLDERS;
            /// <summary>
            /// The query's column definition when built from a custom column, otherwise null.
            /// </summary>
            private QueryXml.Column rawCustomColumn;

            /// <summary>
            /// Runs after the base constructor, so the name has already been split. The append-to
            /// target is read from the query's column definitions before the type is worked out.
            /// </summary>
            public MeasureColumn(DataColumn dataColumn, QueryXml queryXml, int? levelNumber = null) : base(dataColumn, queryXml, levelNumber)
            {
                InitAppendTo();
                InitMeasureColumnType();
            }

            /// <summary>
            /// Builds a DataColumn from the custom column's header so the base constructor can
            /// split and translate it; Property-typed columns are rejected. rawCustomColumn is
            /// stored before the type lookup so the lookup receives it, and no append-to lookup is
            /// done here.
            /// </summary>
            public MeasureColumn(QueryXml.Column customColumn, QueryXml queryXml) : base(new DataColumn(customColumn.Header), queryXml, null)
            {
                if (customColumn.Type == QueryXml.ColumnType.Property)
                {
                    throw new ArgumentException("customColumn is of Property type");
                }

                this.rawCustomColumn = customColumn;

                InitMeasureColumnType();
            }

            public MeasureColumn()
            {
            }

            /// <summary>
            /// Only variance columns whose name had a group segment, in Stream or CompanyStream
            /// mode, get a derived group. With several measures or any count measure, it is the
            /// variance stream name when there is exactly one stream, else the group with its
            /// variance marker removed. CompanyStream with more than one variance stream also uses
            /// the stripped group. The result gets a "Δ " prefix, and every other case uses the
            /// stored group.
            /// </summary>
            public override string Group
            {
                get
                {
                    if (!string.IsNullOrWhiteSpace(groupFromDataColumnName) && IsVariance)
                    {
                        if (queryXml.View.Mode == "Stream" || queryXml.View.Mode == "CompanyStream")
                        {
                            var groupValue = string.Empty;

                            if (queryXml.View.Measures.Count > 1 || queryXml.View.CountMeasures.Count >= 1)
                            {
                                groupValue = queryXml.View.VarianceStreams.Count == 1 ? queryXml.View.VarianceStreams.First().Name : StripVarianceIndicator(groupFromDataColumnName);
                            }
                            else if (queryXml.View.Mode == "CompanyStream" && queryXml.View.VarianceStreams.Count > 1)
                            {
                                groupValue = StripVarianceIndicator(groupFromDataColumnName);
                            }
                            else
                            {
                                return base.Group;
                            }

                            // A blank groupValue translates to null, leaving just "Δ ".
                            return "Δ " + PassThroughEvaluateAndTranslate(groupValue);
                        }
                    }

                    return base.Group;
                }
            }

            /// <summary>
            /// True for percentage variance, target percent and plain percentage types.
            /// </summary>
            [JsonIgnore]
            public bool IsPercentage
            {
                get
                {
                    return IsPercentVarianceOrTarget || Type == MeasureColumnType.Percentage;
                }
            }

            [JsonIgnore]
            public bool IsPercentVarianceOrTarget
            {
                get
                {
                    return Type == MeasureColumnType.PercentageVariance || Type == MeasureColumnType.TargetPercent;
                }
            }

            /// <summary>
            /// Hides the settable base IsVariance. Read through a MeasureColumn reference it is
            /// derived from Type, while a Column reference still reads the base property.
            /// </summary>
            [JsonProperty("isVariance")]
            public new bool IsVariance
            {
                get
                {
                    return Type == MeasureColumnType.PlainVariance || IsPercentVarianceOrTarget;
                }
            }

            /// <summary>
            /// Measures ignore any level number and always report level 1.
            /// </summary>
            public override int Level
            {
                get
                {
                    return DEFAULT_LEVEL;
                }
            }

            /// <summary>
            /// Applies only in Stream mode with exactly one measure and no count measures. There,
            /// plain variance reads "Δ name" and percentage variance or target percent reads "Δ
            /// name %". The name is the variance stream's name when there is exactly one stream,
            /// otherwise the raw title without its marker. Every other case uses the base title.
            /// </summary>
            public override string Title
            {
                get
                {
                    if (queryXml.View.Mode == "Stream" && queryXml.View.Measures.Count == 1 && queryXml.View.CountMeasures.Count == 0)
                    {
                        var value = queryXml.View.VarianceStreams.Count == 1 ? queryXml.View.VarianceStreams.First().Name : StripVarianceIndicator(rawTitleFromDataColumnName);

                        if (Type == MeasureColumnType.PlainVariance)
                        {
                            return "Δ " + PassThroughEvaluateAndTranslate(value);
                        }

                        if (IsPercentVarianceOrTarget)
                        {
                            return "Δ " + PassThroughEvaluateAndTranslate(value) + " %";
                        }
                    }

                    return base.Title;
                }
            }

            [JsonIgnore]
            public MeasureColumnType Type { get; private set; }

            /// <summary>
            /// Builds a new column for presentation, copying the custom definition when there is
            /// one and translating its group and description. Header and append-to are then set
            /// from CustomColumnHeader values. When the header equals its append-to header, " (1)"
            /// is added, so "Actual|Sales" becomes "Actual|Sales (1)".
            /// </summary>
            public QueryXml.Column ToPresentationCustomColumn()
            {
                var customColumn = new QueryXml.Column();

                if (rawCustomColumn != null)
                {
                    customColumn.CopyProperties(rawCustomColumn);
                    customColumn.Group = ValueTranslator.EvaluateAndTranslate(customColumn.Group);
                    customColumn.Description = ValueTranslator.EvaluateAndTranslate(customColumn.Description);
                }

                customColumn.Header = CustomColumnHeader;

                if (appendToColumn != null)
                {
                    customColumn.AppendTo = appendToColumn.CustomColumnHeader;

                    if (customColumn.Header == customColumn.AppendTo)
                    {
                        customColumn.Header = customColumn.Header + " (1)";
                    }
                }

                return customColumn;
            }

            /// <summary>
            /// Finds the query column whose header equals this column's raw name; no match passes
            /// null, which SetAppendTo ignores.
            /// </summary>
            private void InitAppendTo()
            {
                if (queryXml.Columns.Count > 0)
                {
                    SetAppendTo(queryXml.Columns.FirstOrDefault(x => x.Header == dataColumn.ColumnName)?.AppendTo);
                }
            }

            /// <summary>
            /// Type is set once here and not recomputed; IsVariance, Group and Title all depend on
            /// it, and the parameterless constructor leaves it at Plain.
            /// </summary>
            private void InitMeasureColumnType()
            {
                Type = new GetMeasureColumnType().Handle(new GetMeasureColumnTypeQuery()
                {
                    ColumnFromQuery = rawCustomColumn,
                    RawColumn = dataColumn,
                    QueryXml = queryXml
                });
            }

            /// <summary>
            /// Removes only the marker matching Type; plain and percentage columns get the value
            /// back unchanged.
            /// </summary>
            private string StripVarianceIndicator(string value)
            {
                if (Type == MeasureColumnType.PlainVariance)
                {
                    return value.Replace(VARIANCE_WITH_PLACEHOLDERS, string.Empty);
                }

                if (Type == MeasureColumnType.PercentageVariance)
                {
                    return value.Replace(PERCENT_VARIANCE_WITH_PLACEHOLDERS, string.Empty);
                }

                if (Type == MeasureColumnType.TargetPercent)
                {
                    return value.Replace(TARGET_PERCENT_WITH_PLACEHOLDERS, string.Empty);
                }

                return value;
            }
        }

        public class Link
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("url")]
            public string URL { get; set; }
        }

        /// <summary>
        /// One output row, with nested rows in Rows. Values, FormattedValues, RawValues, Links,
        /// Styles and ValueIsTruncated are keyed by column: FromDataTable uses ColumnName and
        /// InsertErrorRow uses column ID.
        /// </summary>
        public class Row : IRow
        {
            public Row()
            {
                FormattedValues = new Dictionary<string, string>();
                RawValues = new Dictionary<string, Object>();
                ValueIsTruncated = new Dictionary<string, bool>();
                Values = new Dictionary<string, string>();
                Links = new Dictionary<string, List<TableResult.Link>>();
                this.Styles = new Dictionary<string, Styles>();
                Rows = new List<TableResult.Row>();
            }

            /// <summary>
            /// Returns a new list on each read, so adding to it does not change Rows.
            /// </summary>
            [JsonIgnore]
            public List<IRow> ChildRows
            {
                get
                {
                    return Rows.ConvertAll<IRow>(row => row);
                }
            }

            [JsonProperty("styles")]
            public Dictionary<string, Styles> Styles
            {
                get; set;
            }

            /// <summary>
            /// Newtonsoft.Json finds ShouldSerialize methods by name; Styles is left out of the
            /// JSON when it has no entries.
            /// </summary>
            public bool ShouldSerializeStyles()
            {
                return Styles.Values.Any();
            }

            [JsonProperty("formattedValues")]
            public Dictionary<string, string> FormattedValues { get; set; }

            [JsonProperty("hasChildRows")]
            public bool HasChildRows { get; set; }

            [JsonProperty("index")]
            public int Index { get; set; }

            [JsonProperty("isDerived")]
            public bool IsDerived { get; set; }

            [JsonProperty("isHeaderOthersRow")]
            [Obsolete("Use HeaderRowType instead")]
            public bool IsHeaderOthersRow
            {
                get { return this.HeaderRowType == HeaderRowType.OTHER; }
            }

            /// <summary>
            /// The obsolete header flags with a ShouldSerialize method are written only when true.
            /// </summary>
            public bool ShouldSerializeIsHeaderOthersRow()
            {
                return this.HeaderRowType == HeaderRowType.OTHER;
            }

            [JsonProperty("isHeaderTotalRow")]
            [Obsolete("Use HeaderRowType instead")]
            public bool IsHeaderTotalRow
            {
                get { return this.HeaderRowType == HeaderRowType.TOTAL; }
            }

            public bool ShouldSerializeIsHeaderTotalRow()
            {
                return this.HeaderRowType == HeaderRowType.TOTAL;
            }

            /// <summary>
            /// Has no ShouldSerialize method, so it is written on every row.
            /// </summary>
            [JsonProperty("isHeaderSumRow")]
            [Obsolete("Use HeaderRowType instead")]
            public bool IsHeaderSumRow
            {
                get { return this.HeaderRowType == HeaderRowType.SUM; }
            }

            [JsonProperty("isSummary")]
            [Obsolete("Use isDerived instead")]
            public bool IsSummary { get; set; }

            [JsonProperty("isHeading")]
            public bool IsHeading { get; set; }

            [JsonProperty("isSpacer")]
            public bool IsSpacer { get; set; }

            [JsonProperty("key")]
            public string Key { get; set; }

            [JsonProperty("level")]
            public int Level { get; set; }

            [JsonProperty("links")]
            public Dictionary<string, List<Link>> Links { get; set; }

            [JsonIgnore]
            public Dictionary<string, Object> RawValues { get; set; }

            [JsonProperty("rows")]
            public List<Row> Rows { get; set; }

            [JsonProperty("valueIsTruncated")]
            public Dictionary<string, bool> ValueIsTruncated { get; set; }

            /// <summary>
            /// Written only when at least one value was truncated.
            /// </summary>
            public bool ShouldSerializeValueIsTruncated()
            {
                return ValueIsTruncated.Values.Any(v => v == true);
            }

            [JsonProperty("values")]
            public Dictionary<string, string> Values { get; set; }
            /// <summary>
            /// Defaults to NONE, so a new row has every obsolete header flag false.
            /// </summary>
            [JsonProperty("headerRowType")]
            public HeaderRowType HeaderRowType { get; set; } = HeaderRowType.NONE;
        }

        public class Styles
        {
            [JsonProperty("conditionalFormatting")]
            public Colour ConditionalFormatting { get; set; }
        }

        /// <summary>
        /// All four lists start empty; Rows and Columns must stay non-null for the count properties
        /// and the ITableResult views.
        /// </summary>
        public TableResult()
        {
            Columns = new List<Column>();
            HeaderRows = new List<Row>();
            Keys = new List<string>();
            Rows = new List<Row>();
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [JsonPropertyAttribute("isPage")]
        public bool IsPage { get; set; } = true;

        [JsonProperty("columns")]
        public List<Column> Columns { get; set; }

        /// <summary>
        /// Each read builds a new interface-typed list over the same column objects.
        /// </summary>
        [JsonIgnore]
        List<IColumn> ITableResult.Columns
        {
            get
            {
                return Columns.ConvertAll<IColumn>((TableResult.Column row) =>
                {
                    return row;
                });
            }
        }

        [JsonProperty("headerRows")]
        public List<Row> HeaderRows { get; set; }

        [JsonIgnore]
        List<IRow> ITableResult.HeaderRows
        {
            get
            {
                return HeaderRows.ConvertAll<IRow>((TableResult.Row row) =>
                {
                    return row;
                });
            }
        }

        [JsonProperty("keys")]
        public List<string> Keys { get; set; }

        /// <summary>
        /// Filtered with IsProperty, which is a type test, so the cast cannot fail.
        /// </summary>
        [JsonIgnore]
        public List<PropertyColumn> PropertyColumns
        {
            get { return Columns.Where(c => c.IsProperty).Select(c => (PropertyColumn)c).ToList(); }
        }

        [JsonProperty("requestNumber")]
        public int RequestNumber { get; set; }

        [JsonProperty("rows")]
        public List<Row> Rows { get; set; }

        [JsonIgnore]
        List<IRow> ITableResult.Rows
        {
            get
            {
                return Rows.ConvertAll<IRow>((TableResult.Row row) =>
                {
                    return row;
                });
            }
        }

        [JsonProperty("skip")]
        public int Skip { get; set; }

        [JsonProperty("sortColumn")]
        public string SortColumn { get; set; }

        [JsonProperty("sortDescending")]
        public bool SortDescending { get; set; }

        [JsonProperty("take")]
        public int Take { get; set; }

        /// <summary>
        /// Counts hidden columns too; VisibleColumnCount leaves them out.
        /// </summary>
        [JsonProperty("totalColumnCount")]
        public int TotalColumnCount { get { return Columns.Count; } }

        /// <summary>
        /// Set by FromDataTable to the full DataTable row count, before skip and take.
        /// </summary>
        [JsonProperty("totalRowCount")]
        public int TotalRowCount { get; set; }

        [JsonProperty("visibleColumnCount")]
        public int VisibleColumnCount { get { return Columns.Count(c => !c.IsHidden); } }

        /// <summary>
        /// Data type names compared with DataType; UpdateFormatDecimalPlaces only reacts to
        /// DATATYPE_NUMBER.
        /// </summary>
        public const string DATATYPE_BOOLEAN = "Boolean";
        public const string DATATYPE_DATE = "Date";
        public const string DATATYPE_DATETIME = "DateTime";
        public const string DATATYPE_NUMBER = "Number";
        public const string DATATYPE_PARAGRAPH = "Paragraph";
        public const string DATATYPE_TEXT = "Text";

        /// <summary>
        /// Converts a DataTable into a page of string values. Keys are generated for every row
        /// before paging: keysOnly returns just the keys with no columns or rows, and withKeys adds
        /// them to a full result. A skip or take of 0 means no limit. Row indexes start at
        /// overrideIndex, or at Skip when none is given, so skip 20 and take 10 give indexes 20 to
        /// 29.
        /// </summary>
        public static TableResult FromDataTable(DataTable dataTable, TableRequest tableRequest, string keyColumnName, int? overrideIndex = null)
        {
            var tableResult = new TableResult()
            {
                RequestNumber = tableRequest.requestNumber,
                Skip = tableRequest.skip,
                Take = tableRequest.take,
                TotalRowCount = dataTable.Rows.Count
            };

            if (overrideIndex == null)
            {
                overrideIndex = tableResult.Skip;
            }

            // keyColumnName must name a column of the table, as GenerateKeys indexes every row by
            // it.
            var keys = GenerateKeys(dataTable, keyColumnName);

            if (tableRequest.keysOnly)
            {
                tableResult.Keys = keys;
                return tableResult;
            }
            else if (tableRequest.withKeys)
            {
                tableResult.Keys = keys;
            }

            foreach (DataColumn column in dataTable.Columns)
            {
                // No query is known here, so each column keeps its raw ColumnName as both name and
                // ID.
                var columnToAdd = new Column(column);
                columnToAdd.DataType = GetGridColumnType.ForColumn(column, false);
                tableResult.Columns.Add(columnToAdd);
            }

            IEnumerable<DataRow> rows = dataTable.AsEnumerable();

            if (tableRequest.skip != 0)
            {
                rows = rows.Skip(tableRequest.skip);
            }

            if (tableRequest.take != 0)
            {
                rows = rows.Take(tableRequest.take);
            }

            foreach (var row in rows)
            {
                // The post-increment stores the current index and advances it for the next row.
                var rtr = new Row
                {
                    Index = overrideIndex++.Value
                };

                foreach (DataColumn c in dataTable.Columns)
                {
                    string newValue = null;

                    // Nulls become empty strings and DateTime values become ISO 8601 strings;
                    // everything else uses ToString.
                    if (row[c] == DBNull.Value)
                    {
                        newValue = "";
                    }
                    else if (c.IsTypeDateTime())
                    {
                        newValue = ((DateTime)row[c]).ToIso8601DateTimeString();
                    }
                    else
                    {
                        newValue = row[c].ToString();
                    }

                    rtr.Values.Add(c.ColumnName, newValue);

                    // The row key is the formatted value of the key column, so a DBNull key
                    // becomes an empty string.
                    if (c.ColumnName == keyColumnName)
                    {
                        rtr.Key = newValue;
                    }
                }

                tableResult.Rows.Add(rtr);
            }

            return tableResult;
        }

        /// <summary>
        /// Maps a column named by the code-plus-dimension convention back to metadata. It finds the
        /// view transaction property whose combined name matches, then that property's dimension in
        /// the metadata, then the dimension property titled with the transaction property's name.
        /// Returns null when any step finds nothing.
        /// </summary>
        public static Dorlavex.Database.Metadata.Property GetAlternatelyNamedDimensionProperty(QueryXml queryXml, DataColumn dataColumn, DatabaseMetadata databaseMetadata)
        {
            var match = queryXml.View.TransactionProperties.FirstOrDefault(tp => dataColumn.ColumnName == TableResultUtilities.GetCodeColumnNameWithDimension(tp.Name, tp.Dimension));

            if (match == null)
            {
                return null;
            }

            var dimension = databaseMetadata.Dimensions.SingleOrDefault(d => d.Name == match.Dimension);

            if (dimension == null)
            {
                return null;
            }

            return dimension.Properties.SingleOrDefault(p => p.Title == match.Name);
        }

        /// <summary>
        /// Columns are matched by Name, so a column from otherResult with the same name is not
        /// added again. Rows are paired by index, so otherResult needs at least as many rows as
        /// this result.
        /// </summary>
        public void AddColumnsWithData(TableResult otherResult)
        {
            //Add columns that don't exist in this result over.
            foreach (var otherColumn in otherResult.Columns)
            {
                if (!this.Columns.Any(c => c.Name == otherColumn.Name))
                {
                    this.Columns.Add(otherColumn);
                }
            }

            //Add corresponding rows from otherResult to this result where columns do not exist.
            //If columns exist in both we don't care as we only need one value which would
            //be the same as the value in this's row.
            for (var index = 0; index < this.Rows.Count; index++)
            {
                var thisTableRow = this.Rows[index];
                foreach (var otherRow in otherResult.Rows[index].Values)
                {
                    thisTableRow.Values.AddUnique(otherRow);
                }
            }
        }

        /// <summary>
        /// The three lists are new, so adding or removing entries does not touch the original. The
        /// Column and Row objects themselves, and the Keys list, are shared.
        /// </summary>
        public TableResult DeepEnoughClone()
        {
            var clone = (TableResult)MemberwiseClone();

            clone.Columns = new List<TableResult.Column>(Columns);
            clone.Rows = new List<TableResult.Row>(Rows);
            clone.HeaderRows = new List<TableResult.Row>(HeaderRows);

            return clone;
        }

        /// <summary>
        /// Fills one value per column, keyed by ID, with the Language.Error_CAPS text;
        /// Dictionary.Add throws when two columns share an ID. A null index appends the row;
        /// otherwise List.Insert places it and throws when the index exceeds Rows.Count.
        /// </summary>
        public void InsertErrorRow(int? index = null)
        {
            var errorRow = new Row();

            foreach (var col in Columns)
            {
                errorRow.Values.Add(col.ID, Language.Error_CAPS);
            }

            if (index == null)
            {
                Rows.Add(errorRow);
            }
            else
            {
                Rows.Insert(index.Value, errorRow);
            }
        }

        /// <summary>
        /// Appends the other result's Row objects without copying them and leaves columns and keys
        /// alone; a null result is ignored.
        /// </summary>
        public void MergeData(TableResult otherResult)
        {
            if (otherResult != null)
            {
                Rows.AddRange(otherResult.Rows);
            }
        }

        /// <summary>
        /// Reads the key column from every table row, ignoring paging. DBNull gives an empty
        /// string, and the DataRow indexer throws when the column is missing.
        /// </summary>
        private static List<string> GenerateKeys(DataTable dataTable, string keyColumnName)
        {
            var keyList = new List<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                keyList.Add(row[keyColumnName].ToString());
            }

            return keyList;
        }
    }
}
