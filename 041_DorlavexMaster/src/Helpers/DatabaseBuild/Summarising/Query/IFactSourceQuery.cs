/*
 * Describes a SQL query over a fact source as separate parts: the source object and its joins,
 * output columns, filter predicates and group-by identifiers. A chain of Configure methods fills
 * these parts, and each method returns an IFactSourceQuery so calls can follow one another.
 * Several overloads take a SummaryPeriodType or SummaryDimensions, so the query's shape depends on
 * the period and dimension set being summarised. Properties typed Maybe<T> from
 * CSharpFunctionalExtensions can be empty, and reading Value on an empty Maybe throws, so check
 * HasValue first.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;
using Dorlavex.Master.Models.Project;
using Shared.Sql;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query
{
    interface IFactSourceQuery
    {
        #region
        Identifier QueryObject { get; }
        /// <summary>
        /// Joins are IJoin values whose two participants come from provider delegates, so they are
        /// resolved when invoked, not when the join is built.
        /// </summary>
        IEnumerable<IJoin> QueryObjectJoins { get; }
        OutputColumn StreamsID { get; }
        Maybe<OutputColumn> Moment { get; }
        IEnumerable<OutputColumn> PeriodIndexColumns { get; }
        IEnumerable<OutputColumn> DimensionColumns { get; }
        IEnumerable<OutputColumn> MeasureColumns { get; }
        IEnumerable<OutputColumn> PropertyColumns { get; }
        Maybe<OutputColumn> RecordCount { get; }
        Maybe<OutputColumn> CountBig { get; }
        IEnumerable<IJoin> EntityTableJoins { get; }
        Maybe<Predicate> StreamFilterPredicate { get; }
        IEnumerable<Predicate> MTDPredicates { get; } //May or May not be more efficient when it's just two separate predicates
        Maybe<Identifier> StreamsIDGroupBy { get; }
        /// <summary>
        /// Unlike StreamsIDGroupBy and DimensionGroupBys, this group-by is a plain string rather
        /// than an Identifier.
        /// </summary>
        Maybe<string> PeriodIndexGroupBy { get; }
        IEnumerable<Identifier> DimensionGroupBys { get; }
        #endregion

        #region WithExtensions
        /// <summary>
        /// Callers should keep and use the returned query, because the contract does not promise
        /// that the receiver itself is changed.
        /// </summary>
        IFactSourceQuery WithMomentOutputColumn();
        IFactSourceQuery ConfigureOutputPeriodIndexColumns(IEnumerable<SummaryPeriodType> periodTypes);
        IFactSourceQuery ConfigureOutputPeriodIndexColumns(SummaryPeriodType periodType);
        IFactSourceQuery ConfigureOutputDimensionColumns(IEnumerable<Dimension> dimensions);
        /// <summary>
        /// This overload also takes the dimension set and an EntityTableRepository, which the plain
        /// dimension-list overload above does without.
        /// </summary>
        IFactSourceQuery ConfigureOutputDimensionColumns(SummaryDimensions dimensions, EntityTableRepository entityTableRepository);
        IFactSourceQuery ConfigureOutputMeasureColumns(IEnumerable<Scalar> measures);
        IFactSourceQuery ConfigureMeasureAggregates(IEnumerable<Scalar> measures);
        IFactSourceQuery ConfigureOutputPropertyColumns(IEnumerable<Property> properties);
        IFactSourceQuery ConfigureCountColumns();
        IFactSourceQuery ConfigureStreamsFilter(IEnumerable<Stream> streamsToFilterBy);
        IFactSourceQuery ConfigureMTDFilters(MTDTimes mtdTimes, SummaryPeriodType periodType);
        IFactSourceQuery ConfigureGroupBysIfApplicable(SummaryPeriodType periodType, SummaryDimensions dimensions);
        #endregion

        #region
        /// <summary>
        /// No Configure method in this contract sets this flag, so its value comes only from the
        /// implementation.
        /// </summary>
        bool ShouldApplyNoExpand { get; }
        #endregion
    }
}
