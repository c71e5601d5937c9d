/*
 * Builds the cell coordinates of a profit-and-loss statement query by crossing every row criterion
 * set with every column. Row criteria come from prefixes of the query's dimension levels, a
 * statement-level range and optional matrix variants, each merged with the normalised query
 * restrictions. Columns are laid out per current moment with previous, prior-previous, budget and
 * variance columns. Custom finance queries yield no coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.Master.Models.CellComments;
using Column = Dorlavex.Master.Models.CellComments.Column;
using ColumnType = Dorlavex.Master.Models.CellComments.ColumnType;
using Dorlavex.SharedModels;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.Query;
using Dorlavex.Query.Extensions;
using Dorlavex.Database.Metadata;
using Shared.Extensions;
using Moment = Dorlavex.Database.Metadata.Moment;

namespace Dorlavex.Master.CellComments
{
	public static class FinancialStatements
	{
		public const string STATEMENT_DIMENSION_PREFIX = "StatementID";
		public const string STATEMENT_DIMENSION_PROPERTY = "Name";

		/// <summary>
		/// Example: statement ID 7 gives the dimension "StatementID-7", selected on its Name
		/// property.
		/// </summary>
		public static Selection GetStatementSelection(int statementID, string name) =>
			new Selection($"{STATEMENT_DIMENSION_PREFIX}-{statementID}", STATEMENT_DIMENSION_PROPERTY, name);

		public static IEnumerable<CriterionCoordinate> GetProfitAndLossCoordinates(IDatabaseUtility databaseUtility, IDefinedPeriod definedPeriod, DateTime userNow, IEnumerable<BudgetMapping> budgetMappings, QueryXml queryXml, NormalizedRestriction restrictionXml, StatementWithDetails statement)
		{
			if (queryXml.IsFinanceCustom())
				return Enumerable.Empty<CriterionCoordinate>();

			var rangeCriterions       = GetRangeCriterions(databaseUtility, queryXml, restrictionXml, statement);
			// Columns are materialised once so the cross product below reuses them. The result
			// holds criteria count times column count entries, grouped criterion by criterion.
			var columns               = GetProfitAndLossColumns(databaseUtility, definedPeriod, userNow, budgetMappings, queryXml).ToArray();
			return rangeCriterions.SelectMany(criterion => columns.Select(column => new CriterionCoordinate
			{
				ActivityFilter = queryXml.View.Filter,
				Column         = column,
				Criterion      = criterion.ToArray()
			}));
		}

		static IEnumerable<IEnumerable<Criteria>> GetRangeCriterions(IDatabaseUtility databaseUtility, QueryXml queryXml, NormalizedRestriction restrictionXml, Statement statement)
		{
			var levels = queryXml.GetDimensions();
			// Each prefix of the levels: for levels X, T, Account this yields [X], [X, T] and [X,
			// T, Account], each later selected level by level on Code.
			string[][] result = Enumerable.Range(1, levels.Count).Select(take => levels.Take(take).ToArray()).ToArray();
			IEnumerable<Selection[]> up = result.Select((a) =>
			{
				return a.Select((level) =>
				{
					return new Selection(level, "Code", "");
				}).ToArray();
			});
			// Keeps the prefixes before the first one containing Account and drops those before
			// the first containing the top-level dimension. It then keeps only one, unless
			// calculation levels are on. With top level T and levels X, T, Account, only [X, T]
			// remains, and T is selected as the statement.
			IEnumerable<Selection[]> down = result.TakeWhile((t) =>
			{
				return t.Contains("Account") == false;
			}).SkipWhile((t) =>
			{
				return t.Contains(statement.TopLevelDimension) == false;
			}).Take(queryXml.View.FinancialStatement.CalculationLevels ? int.MaxValue : 1).Select((a) =>
			{
				return a.Select((level) =>
				{
					return (level == statement.TopLevelDimension) ? (GetStatementSelection(statement.ID, "")) : (new Selection(level, "Code", ""));
				}).ToArray();
			});
			Selection[][] selections = up.Concat(down).ToArray();
			string matrixDimension = queryXml.Matrix?.Dimension;
			// With a matrix dimension, each selection is also produced with a Code selection on
			// that dimension in front; the unprefixed ones stay only when the total is shown.
			if (!string.IsNullOrEmpty(matrixDimension))
			{
				Selection[][] matrixSelections = selections.Select((ss) =>
				{
					return new Selection[1] { new Selection(matrixDimension, "Code", "") }.Concat(ss).ToArray();
				}).ToArray();
				selections = ((!queryXml.View.HideTotal) ? (selections.Concat(matrixSelections).ToArray()) : matrixSelections.ToArray());
			}
			// The query's own criteria are normalised once and reused for every selection.
			Criteria[] normalisedQueryCriterion = Normalise.GetNormalisedCriterion(databaseUtility, queryXml, restrictionXml).ToArray();
			return selections.Select((s) =>
			{
				return Normalise.GetNormalisedCriterion(databaseUtility, queryXml, normalisedQueryCriterion, s);
			});
		}

		static IEnumerable<Column> GetProfitAndLossColumns(IDatabaseUtility databaseUtility, IDefinedPeriod definedPeriod, DateTime userNow, IEnumerable<BudgetMapping> budgetMappings, QueryXml queryXml)
		{
			var metadata = databaseUtility.GetMetadata();
			var view = queryXml.View;
			var mainStream = view.Stream;
			// Budget streams follow the order of the view's mapping names. Names with no matching
			// mapping are skipped, and SingleOrDefault throws if two mappings share a name.
			var budgetStreams = view.IncludeStream
				? view.BudgetMappings.Aggregate(Enumerable.Empty<string>(), (acc, name) =>
				{
					var bm = budgetMappings.SingleOrDefault(b => b.Name == name);
					return bm != null
						? acc.Concat(new[] { bm.ProfitAndLossStream })
						: acc;
				})
				: Enumerable.Empty<string>();
			var currentMoments = GetProfitAndLossMoments(queryXml, definedPeriod.CurrentMoments(metadata, userNow));
			var previousMoments = view.IncludePrevious
				? GetProfitAndLossMoments(queryXml, definedPeriod.PreviousMoments(metadata, userNow))
				: Array.Empty<Moment>();
			var priorPreviousMoments = view.IncludePriorPrevious
				? GetProfitAndLossMoments(queryXml, definedPeriod.PriorPreviousMoments(metadata, userNow))
				: Array.Empty<Moment>();
			var budgetMoments = view.IncludeStream && view.BudgetMappings.Any()
				? GetProfitAndLossMoments(queryXml, FinanceUtilities.BudgetMoments(view.FinancialStatement.BudgetPeriod, databaseUtility.GetMetadata(), definedPeriod, userNow))
				: Array.Empty<Moment>();

			// Per current moment, the group starts with the current sum column. It is followed by
			// previous, prior-previous and per-budget-stream columns at the same index, when those
			// lists reach it. It ends with a variance and a variance-percent column for each of
			// those. With previous and one budget stream a group has 7 columns.
			return Enumerable.Range(0, currentMoments.Count).SelectMany(i =>
			{
				var current = new Column
				{
					ColumnType = ColumnType.Sum,
					Stream = mainStream,
					Measure = view.Measures.Single().Name,
					Format = view.Format,
					Start = currentMoments[i].Start,
					End = currentMoments[i].End
				};

				var others = new List<Column>();
				if (view.IncludePrevious && i < previousMoments.Count)
				{
					others.Add(new Column
					{
						ColumnType = ColumnType.Sum,
						Stream = mainStream,
						Measure = view.Measures.Single().Name,
						Format = view.Format,
						Start = previousMoments[i].Start,
						End = previousMoments[i].End
					});
				}

				if (view.IncludePriorPrevious && i < priorPreviousMoments.Count)
				{
					others.Add(new Column
					{
						ColumnType = ColumnType.Sum,
						Stream = mainStream,
						Measure = view.Measures.Single().Name,
						Format = view.Format,
						Start = priorPreviousMoments[i].Start,
						End = priorPreviousMoments[i].End
					});
				}

				if (view.IncludeStream && i < budgetMoments.Count)
				{
					var budget = budgetStreams.Select(b => new Column
					{
						ColumnType = ColumnType.Sum,
						Stream = b,
						Measure = view.Measures.Single().Name,
						Format = view.Format,
						Start = budgetMoments[i].Start,
						End = budgetMoments[i].End
					});
					others.AddRange(budget);
				}

				var variances = new List<Column>();
				if (view.IncludeVariance)
				{
					// Variance columns keep the current period and main stream and hold the
					// compared column in Variance.
					var variance = others.SelectMany(other => new[]
					{
						new Column
						{
							ColumnType = ColumnType.Variance,
							Stream = mainStream,
							Measure = view.Measures.Single().Name,
							Format = view.Format,
							Start = currentMoments[i].Start,
							End = currentMoments[i].End,
							Variance = other
						},
						new Column
						{
							ColumnType = ColumnType.VariancePercent,
							Stream = mainStream,
							Measure = view.Measures.Single().Name,
							Format = view.Format,
							Start = currentMoments[i].Start,
							End = currentMoments[i].End,
							Variance = other
						}
					});
					variances.AddRange(variance);
				}

				return new[] { current }.Concat(others).Concat(variances);
			});
		}

		static IList<Moment> GetProfitAndLossMoments(QueryXml queryXml, IEnumerable<Moment> moments)
		{
			// Ends are moved to the start of their day before the summary moment takes the
			// earliest start and latest end.
			var truncatedMoments = moments.Select(m => new Moment
			{
				Start = m.Start,
				End   = m.End.StartOfDay()
			}).ToArray();
			var summaryMoment = new Moment
			{
				Start = truncatedMoments.Min(p => p.Start),
				End   = truncatedMoments.Max(p => p.End)
			};
			// A null query or one with a matrix gets only the summary. Otherwise the last-period
			// flag wins and gives the latest-ending moment (the later one on a tie) followed by
			// the summary. Periods give the truncated list, preceded by the summary unless the
			// total is hidden. Anything else gives the summary alone.
			return queryXml?.HasMatrix() != false
				? new[] { summaryMoment }
				: queryXml.View switch
				{
					{ IncludeLastPeriod                 : true              } => new[] { truncatedMoments.Aggregate(truncatedMoments.First(), (max, m) => max.End > m.End ? max : m), summaryMoment },
					{ IncludePeriods                    : true, HideTotal: true} => truncatedMoments.ToArray(),
					{ IncludePeriods                    : true, HideTotal: false} => new[] { summaryMoment }.Concat(truncatedMoments).ToArray(),
					_ => new[] { summaryMoment }.ToArray()
				};
		}
	}
}
