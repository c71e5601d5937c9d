/*
 * Builds query descriptions for rebate rules, one CumulativePeriodQueries per cumulative period,
 * keyed by that period. Each QueryXml pairs a selection list with a view over the period's dates.
 * The selection list holds the based-on entity, an optional parent entity, and include and exclude
 * criteria grouped by dimension. The view runs either in "Total" mode, with a single bracket-basis
 * measure, or in "Quanta" mode, with one measure per scalar and per-transaction columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.QueryModels;
using Dorlavex.Rebates.Helpers;
using Dorlavex.Rebates.Models;
using Shared.CQS;

namespace Dorlavex.Rebates.Handlers
{
	public class GetRulesQueryXmlsQueryHandler : IQueryHandler<GetRulesQueryXmlsQuery, Dictionary<CumulativePeriod, CumulativePeriodQueries>>
	{
		public Dictionary<CumulativePeriod, CumulativePeriodQueries> Handle(GetRulesQueryXmlsQuery query)
		{
			var cumulativePeriodQueries = new Dictionary<CumulativePeriod, CumulativePeriodQueries>();
			// A null Periods collection throws here, because foreach cannot enumerate null.
			foreach (var period in query.Periods)
			{
				var periodQuery = new CumulativePeriodQueries();

				// A partial previous period gets a total query, unless the rule is retrospective
				// and has several brackets or a threshold above decimal.MinValue; then it gets a
				// transactions query like every other period.
				if (period.IsPartialPreviousPeriod)
				{
					if (query.Retrospective && (query.HasMultipleBrackets || query.RetrospectiveThreshold > decimal.MinValue))
					{
						periodQuery.TransactionsQuery = CreateQueryXml(query, period, false);
					}
					else
					{
						periodQuery.TotalQuery = CreateQueryXml(query, period, true);
					}
				}
				else
				{
					periodQuery.TransactionsQuery = CreateQueryXml(query, period, false);
				}

				// Dictionary.Add throws if two periods in Periods compare equal as keys.
				cumulativePeriodQueries.Add(period, periodQuery);
			}
			return cumulativePeriodQueries;
		}

		private static QueryXml CreateQueryXml(GetRulesQueryXmlsQuery query, CumulativePeriod period, bool totalOnly)
		{
			return new QueryXml
			{
				Selections = CreateSelections(query),
				View = CreateView(period.Start, period.End, query, totalOnly)
			};
		}

		/// <summary>
		/// totalOnly switches three settings together: the based-on dimension, a single
		/// BracketBasis measure and "Total" mode. Otherwise there is no dimension, one measure per
		/// scalar (null when Scalars is null) and "Quanta" mode.
		/// </summary>
		private static QueryXml.ViewXml CreateView(DateTime start, DateTime end, GetRulesQueryXmlsQuery query, bool totalOnly = false)
		{
			return new QueryXml.ViewXml
			{
				BasePeriod = CreatePeriod(start, end),
				DefinedPeriod = null,
				DefinedPeriodID = 0,
				Dimension = totalOnly ? query.BasedOnDimension : null,
				LimitRows = false,
				Measures = totalOnly ? new List<QueryXml.Measure> { new QueryXml.Measure { Name = query.BracketBasis } } : query.Scalars?.Select(scalar => new QueryXml.Measure { Name = scalar.Name }).ToList(),
				Mode = totalOnly ? "Total" : "Quanta",
				ShowNetZero = true,
				Stream = query.Stream,
				TransactionProperties = CreateTransactionProperties(query),
				UseDefaultPeriod = false,
				UseSavedPeriod = true
			};
		}

		private static List<QueryXml.Property> CreateTransactionProperties(GetRulesQueryXmlsQuery query)
		{
			// These three columns always come first; query properties and then top-level
			// dimensions follow in input order.
			var properties = new List<QueryXml.Property>
			{
				new QueryXml.Property
				{
					Name = "Date"
				},
				new QueryXml.Property
				{
					Name = "Invoice Number"
				},
				new QueryXml.Property
				{
					Name = "TransactionID"
				}
			};

			if (query.Properties != null)
			{
				properties.AddRange(query.Properties.Select(property => new QueryXml.Property { Name = property.Name }));
			}

			if (query.Dimensions != null)
			{
				// Only dimensions with ParentID of -1 become columns, and they are requested as
				// codes.
				properties.AddRange(query.Dimensions.Where(d => d.ParentID == -1).Select(dimension => new QueryXml.Property
				{
					Dimension = dimension.Name,
					Code = true
				}));
			}

			return properties;
		}


		private static SelectionsList CreateSelections(GetRulesQueryXmlsQuery query)
		{
			// The based-on criterion is always the first entry, whatever Includes and Excludes
			// hold.
			var selectionsList = new SelectionsList
			{
				CreateInclusionCriteria(query.BasedOnDimension, new List<QueryXml.Entity>
				{
					CreateEntity(query.BasedOnLinkField, query.BasedOnName)
				})
			};

			// The parent criterion is added only when both the dimension and the link field are
			// non-blank; the parent name may be blank.
			if (!string.IsNullOrWhiteSpace(query.ParentBasedOnDimension) && !string.IsNullOrWhiteSpace(query.ParentBasedOnLinkField))
			{
				selectionsList.Add(CreateInclusionCriteria(query.ParentBasedOnDimension, new List<QueryXml.Entity>
				{
					CreateEntity(query.ParentBasedOnLinkField, query.ParentBasedOnName)
				}));
			}

			if (query.Includes != null)
			{
				// Grouping merges entries that share a dimension: includes for Region A, Region B
				// and Product X give two And criteria, Region [A, B] and Product [X].
				selectionsList.AddRange(query.Includes.GroupBy(include => include.Dimension)
					.Select(includeGroup =>
						CreateInclusionCriteria(includeGroup.Key, includeGroup.Select(include => CreateEntity(include.EntityCode, include.EntityName)).ToList())));
			}

			if (query.Excludes != null)
			{
				// Exclusions are grouped the same way but become AndNot criteria with a Like
				// search.
				selectionsList.AddRange(query.Excludes.GroupBy(include => include.Dimension)
					.Select(includeGroup =>
						CreateExclusionCriteria(includeGroup.Key, includeGroup.Select(include => CreateEntity(include.EntityCode, include.EntityName)).ToList())));
			}


			return selectionsList;
		}

		private static QueryXml.Entity CreateEntity(string basedOnLinkField, string basedOnName)
		{
			return new QueryXml.Entity
			{
				Link = basedOnLinkField,
				Name = basedOnName
			};
		}

		private static QueryXml.Criteria CreateInclusionCriteria(string dimensionName, List<QueryXml.Entity> entities)
		{
			return new QueryXml.Criteria
			{
				Condition = QueryXml.Condition.And,
				Dimension = dimensionName,
				Type = QueryXml.CriteriaType.Dimension,
				Entities = entities
			};
		}

		/// <summary>
		/// Differs from inclusion only in the AndNot condition and the Like search type.
		/// </summary>
		private static QueryXml.Criteria CreateExclusionCriteria(string dimensionName, List<QueryXml.Entity> entities)
		{
			return new QueryXml.Criteria
			{
				Condition = QueryXml.Condition.AndNot,
				Dimension = dimensionName,
				SearchType = QueryXml.SearchType.Like,
				Type = QueryXml.CriteriaType.Dimension,
				Entities = entities
			};
		}


		private static QueryXml.Period CreatePeriod(DateTime start, DateTime end)
		{
			// When DateFunctions.IsWholeMonths rejects the range, the day parts are kept;
			// otherwise the period is expressed as year and month only.
			if (!DateFunctions.IsWholeMonths(start, end))
			{
				return new QueryXml.Period(start.Year, start.Month, start.Day, end.Year, end.Month, end.Day);
			}

			return new QueryXml.Period(start.Year, start.Month, end.Year, end.Month);
		}

	}
}
