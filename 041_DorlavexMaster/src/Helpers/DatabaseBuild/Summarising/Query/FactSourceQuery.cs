/*
 * Holds the parts of one SELECT over a fact source: the source object and its joins, output
 * columns, aggregates, predicates and group-bys, all read back through IFactSourceQuery
 * properties. The constructor fixes the source and, for QuantaB only, joins one period index table
 * per given period type. Each Configure method then sets or replaces one part and returns this for
 * chaining. The dimension overload that takes an entity table repository also adds entity table
 * joins. ConfigureGroupBysIfApplicable reads MeasureColumns, RecordCount and CountBig, so it only
 * groups correctly after those are configured.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;
using Dorlavex.Master.Models.Project;
using Shared.Sql;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query
{
    /// <summary>
    /// One select over a fact source. Quanta and the Quanta_{period} tables carry their period
    /// columns; QuantaB reads its period indexes through a join to each PeriodIndex_{period}
    /// table on Moment. A source summarised by period and dimensions (a Transaction_ view) holds
    /// only the top-level dimensions, so a group dimension is read from its parent's entity table.
    /// </summary>
    internal class FactSourceQuery : IFactSourceQuery
    {
        private readonly IFactSource _factSource;
        /// <summary>
        /// Maps each period type ID to the period index table joined for it. It is filled only for
        /// QuantaB and consulted by PeriodIndexColumn.
        /// </summary>
        private readonly Dictionary<int, PeriodIndexTable> _periodIndexTables = new Dictionary<int, PeriodIndexTable>();
        private readonly List<IJoin> _queryObjectJoins = new List<IJoin>();
        private readonly List<IJoin> _entityTableJoins = new List<IJoin>();
        /// <summary>
        /// Holds the represented dimension IDs of the entity tables already joined, so a parent
        /// table is joined once.
        /// </summary>
        private readonly HashSet<int> _joinedEntityTableIDs = new HashSet<int>();
        private readonly List<Predicate> _mtdPredicates = new List<Predicate>();

        public FactSourceQuery(IFactSource factSource, IEnumerable<SummaryPeriodType> periodTypes)
        {
            _factSource = factSource;
            QueryObject = factSource.Name;
            // StreamsID is output for every query, qualified by the source name.
            StreamsID = new OutputColumn(FactColumn(ColumnNames.STREAMS_ID), (Identifier)ColumnNames.STREAMS_ID);

            // For sources other than QuantaB, the constructor does not use the period types.
            if (factSource is QuantaB quantaB)
            {
                foreach (var periodType in periodTypes)
                {
                    var periodIndexTable = new PeriodIndexTable(periodType);
                    _periodIndexTables[periodType.ID] = periodIndexTable;
                    // An inner join, so a QuantaB row whose Moment has no entry in a period's
                    // index table is left out of the result.
                    _queryObjectJoins.Add(new Join(JoinType.Inner,
                        () => new JoinParticipant(quantaB, quantaB.MomentColumnName),
                        () => new JoinParticipant(periodIndexTable, periodIndexTable.MomentColumnName)));
                }
            }
        }

        public Identifier QueryObject { get; }
        public IEnumerable<IJoin> QueryObjectJoins => _queryObjectJoins;
        public OutputColumn StreamsID { get; }
        /// <summary>
        /// While an optional part stays None it is left out of the query; the matching With or
        /// Configure method sets it.
        /// </summary>
        public Maybe<OutputColumn> Moment { get; private set; } = Maybe<OutputColumn>.None;
        public IEnumerable<OutputColumn> PeriodIndexColumns { get; private set; } = new List<OutputColumn>();
        public IEnumerable<OutputColumn> DimensionColumns { get; private set; } = new List<OutputColumn>();
        public IEnumerable<OutputColumn> MeasureColumns { get; private set; } = new List<OutputColumn>();
        public IEnumerable<OutputColumn> PropertyColumns { get; private set; } = new List<OutputColumn>();
        public Maybe<OutputColumn> RecordCount { get; private set; } = Maybe<OutputColumn>.None;
        public Maybe<OutputColumn> CountBig { get; private set; } = Maybe<OutputColumn>.None;
        public IEnumerable<IJoin> EntityTableJoins => _entityTableJoins;
        public Maybe<Predicate> StreamFilterPredicate { get; private set; } = Maybe<Predicate>.None;
        public IEnumerable<Predicate> MTDPredicates => _mtdPredicates;
        public Maybe<Identifier> StreamsIDGroupBy { get; private set; } = Maybe<Identifier>.None;
        public Maybe<string> PeriodIndexGroupBy { get; private set; } = Maybe<string>.None;
        public IEnumerable<Identifier> DimensionGroupBys { get; private set; } = new List<Identifier>();

        /// <summary>
        /// An indexed view is read through its index only when the hint asks for it.
        /// </summary>
        public bool ShouldApplyNoExpand => _factSource.IsIndexedView;

        public IFactSourceQuery WithMomentOutputColumn()
        {
            Moment = new OutputColumn(FactColumn(ColumnNames.MOMENT), (Identifier)ColumnNames.MOMENT);
            return this;
        }

        /// <summary>
        /// One column per period, each under its unsummarised name, e.g. [Period_Month].
        /// </summary>
        public IFactSourceQuery ConfigureOutputPeriodIndexColumns(IEnumerable<SummaryPeriodType> periodTypes)
        {
            // For example, month and week give two columns, each read from wherever
            // PeriodIndexColumn finds that period's index on this source.
            PeriodIndexColumns = periodTypes
                .Select(periodType => new OutputColumn(PeriodIndexColumn(periodType), periodType.UnsummarisedColumnName))
                .ToList();
            return this;
        }

        /// <summary>
        /// The single period's index, under the name [PeriodIndex].
        /// </summary>
        public IFactSourceQuery ConfigureOutputPeriodIndexColumns(SummaryPeriodType periodType)
        {
            PeriodIndexColumns = new List<OutputColumn> { new OutputColumn(PeriodIndexColumn(periodType), (Identifier)ColumnNames.PERIOD_INDEX) };
            return this;
        }

        public IFactSourceQuery ConfigureOutputDimensionColumns(IEnumerable<Dimension> dimensions)
        {
            DimensionColumns = dimensions
                .Select(dimension => new OutputColumn(dimension.FactObjectColumnName))
                .ToList();
            return this;
        }

        public IFactSourceQuery ConfigureOutputDimensionColumns(SummaryDimensions dimensions, EntityTableRepository entityTableRepository)
        {
            var columns = new List<OutputColumn>();
            foreach (var dimension in dimensions)
            {
                // Only group dimensions on a source summarised by period and dimensions take this
                // branch.
                if (IsReadFromEntityTable(dimension))
                {
                    // The parent dimension's entity table supplies the group's value.
                    var entityTable = entityTableRepository.GetByDimensionID(dimension.ParentID);
                    // One join per parent, however many of its groups are summarised.
                    if (_joinedEntityTableIDs.Add(entityTable.RepresentDimensionID))
                    {
                        _entityTableJoins.AddRange(new[] { entityTable }.AsJoinsWith(_factSource));
                    }

                    // The column is read from the entity table's alias but output under the fact
                    // object name, the same name the else branch outputs.
                    columns.Add(new OutputColumn(new Column(dimension.EntityTableGroupColumnName) { SourceAlias = entityTable.Name }, dimension.FactObjectColumnName));
                }
                else
                {
                    columns.Add(new OutputColumn(dimension.FactObjectColumnName));
                }
            }

            DimensionColumns = columns;
            return this;
        }

        public IFactSourceQuery ConfigureOutputMeasureColumns(IEnumerable<Scalar> measures)
        {
            MeasureColumns = measures.Select(measure => new OutputColumn(measure.Title)).ToList();
            return this;
        }

        public IFactSourceQuery ConfigureMeasureAggregates(IEnumerable<Scalar> measures)
        {
            // Uses the same titles as ConfigureOutputMeasureColumns but as aggregates; whichever
            // of the two runs last decides MeasureColumns.
            MeasureColumns = measures.Select(measure => (OutputColumn)new AggregateColumn(measure.Title)).ToList();
            return this;
        }

        public IFactSourceQuery ConfigureOutputPropertyColumns(IEnumerable<Property> properties)
        {
            PropertyColumns = properties.Select(property => new OutputColumn(property.Title)).ToList();
            return this;
        }

        /// <summary>
        /// A source that already counts its rows sums its RecordCount; otherwise each row counts one.
        /// </summary>
        public IFactSourceQuery ConfigureCountColumns()
        {
            // For example, two summarised rows with RecordCount 3 and 4 give 7, where counting
            // rows would give 2.
            RecordCount = _factSource.HasRecordCount
                ? new AggregateColumn((Identifier)ColumnNames.RECORD_COUNT)
                : new AggregateColumn(AggregateType.Count, (Identifier)ColumnNames.RECORD_COUNT);
            CountBig = new AggregateColumn(AggregateType.Count_Big, (Identifier)ColumnNames.COUNT_BIG);
            return this;
        }

        public IFactSourceQuery ConfigureStreamsFilter(IEnumerable<Stream> streamsToFilterBy)
        {
            // Matches the stream IDs column against each stream's BuildID.
            StreamFilterPredicate = new ColumnFilteringPredicate<int>(FactColumn(ColumnNames.STREAMS_ID), streamsToFilterBy.Select(stream => stream.BuildID).ToList());
            return this;
        }

        /// <summary>
        /// Keeps the days up to the cut-off day of this month, last month and the same month last
        /// year.
        /// </summary>
        public IFactSourceQuery ConfigureMTDFilters(MTDTimes mtdTimes, SummaryPeriodType periodType)
        {
            // Clearing first keeps a repeated call from stacking a second set of conditions.
            _mtdPredicates.Clear();
            // For example, CutOffDay 15 keeps days 1 to 15. The next predicate limits rows to the
            // relevant period indexes of the given period.
            _mtdPredicates.Add(new ExpressionAndValuePredicate<int>(new DayFunction(FactColumn(ColumnNames.MOMENT)), mtdTimes.CutOffDay, PredicateType.LessThanOrEqualTo));
            _mtdPredicates.Add(new ColumnFilteringPredicate<int>(PeriodIndexColumn(periodType), mtdTimes.RelevantIndexCollection));
            return this;
        }

        /// <summary>
        /// Grouping is needed only when measures or counts are aggregated.
        /// </summary>
        public IFactSourceQuery ConfigureGroupBysIfApplicable(SummaryPeriodType periodType, SummaryDimensions dimensions)
        {
            // Any aggregate marks the query as aggregated. For example, after
            // ConfigureCountColumns alone RecordCount has a value, so group-bys are set even when
            // the measures are plain columns.
            var isAggregated = MeasureColumns.OfType<AggregateColumn>().Any() || RecordCount.HasValue || CountBig.HasValue;
            if (!isAggregated)
            {
                return this;
            }

            StreamsIDGroupBy = (Identifier)ColumnNames.STREAMS_ID;
            // Held as text, unlike the other group-bys. It uses the same column lookup as the
            // period index output, so it follows the QuantaB join or a summarised [PeriodIndex].
            PeriodIndexGroupBy = PeriodIndexColumn(periodType).ToString();
            // Picks the column name by the same test as ConfigureOutputDimensionColumns, so
            // grouping uses the column each dimension is read from.
            DimensionGroupBys = dimensions
                .Select(dimension => IsReadFromEntityTable(dimension) ? dimension.EntityTableGroupColumnName : dimension.FactObjectColumnName)
                .ToList();
            return this;
        }

        /// <summary>
        /// On other sources a group dimension is read from the fact source like any other
        /// dimension.
        /// </summary>
        private bool IsReadFromEntityTable(Dimension dimension) => dimension.IsGroup && _factSource.IsSummarisedByPeriodTypeAndDimensions();

        /// <summary>
        /// Every fact column is qualified by the source name, which keeps it distinct from
        /// like-named columns of the joined tables.
        /// </summary>
        private Column FactColumn(string name) => new Column((Identifier)name) { SourceAlias = QueryObject };

        /// <summary>
        /// A summarised source has [PeriodIndex]; QuantaB reads it from the joined period index
        /// table; Quanta has one [Period_{period}] column per period.
        /// </summary>
        private Column PeriodIndexColumn(SummaryPeriodType periodType)
        {
            // The checks run in this order: summarised source first, then a QuantaB join, and
            // Quanta's per-period column last. A QuantaB period type that was not given to the
            // constructor also ends up at the last case.
            if (_factSource.IsSummarisedByPeriodType())
            {
                return FactColumn(ColumnNames.PERIOD_INDEX);
            }

            if (_periodIndexTables.TryGetValue(periodType.ID, out var periodIndexTable))
            {
                return new Column((Identifier)ColumnNames.PERIOD_INDEX) { SourceAlias = periodIndexTable.Name };
            }

            return new Column(periodType.UnsummarisedColumnName) { SourceAlias = QueryObject };
        }
    }
}
