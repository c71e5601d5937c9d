using Dorlavex.Database;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Models.CellComments;
using Column = Dorlavex.Master.Models.CellComments.Column;
using ColumnType = Dorlavex.Master.Models.CellComments.ColumnType;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Dorlavex.SharedModels;
using System.Text.RegularExpressions;
using CellCommentDto = Dorlavex.Master.CellComments.CellCommentDto;
using Criteria = Dorlavex.QueryModels.QueryXml.Criteria;
using Selection = Dorlavex.Master.Models.CellComments.Selection;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Dorlavex.Master.CellComments
{
	public static class Normalise
	{
		/// <summary>
		/// Used as the wildcard entry in a value list; CleanDimensionEntityCriterion always keeps
		/// it.
		/// </summary>
		public const string WILD_CARD_VALUE = "";

		public static CellCommentDto GetCellCommentDto(CellCommentDto dto) => new CellCommentDto
		{
			ID = dto.ID,
			Text = dto.Text,
			Value = dto.Value,
			Selections = dto.Selections,
            Column = GetColumn(dto.Column),
            UserID = dto.UserID,
			UserName = dto.UserName,
			Created = dto.Created,
			Modified = dto.Modified
		};

		private static Models.CellComments.Column GetColumn(Models.CellComments.Column column) 
		{
            // Only the date part is kept, so a column starting at 14:30 on a day compares equal to
            // one starting at midnight on that same day.
            var start = new DateTime(column.Start.Year, column.Start.Month, column.Start.Day);
            var end = new DateTime(column.End.Year, column.End.Month, column.End.Day);

			// The variance column is trimmed recursively in the same way, and a null variance
			// stays null.
			return column with { Start = start, End = end, Variance = column.Variance is not null ? GetColumn(column.Variance) : null };
        }



		public static IEnumerable<Criteria> GetQueryCriterion(QueryXml queryXml, NormalizedRestriction restrictionXml) => GetRestrictionCriterion(restrictionXml)
			.Concat(queryXml.LockSelections)
			.Concat(queryXml.Selections)
			.Concat(GetMatrixCriteria(queryXml.Matrix));

		private static IEnumerable<Criteria> GetRestrictionCriterion(NormalizedRestriction restrictionXml) => restrictionXml.Value.DimensionSplitCriteria
			.Select(d =>
			{
				var selection = d.EntityCriteria
					.Select(e =>
					{
						// A NotFilter of exactly "true" maps to In, and any other value maps to
						// Any.
						var searchType = e.NotFilter == "true" ? SearchType.In : SearchType.Any;
						return GetPropertyCriteria(e.Dimension, e.Property, searchType, new[] { e.Filter });
					});

				// Any condition other than exactly "AND" is treated as OR.
				var condition = d.Condition == "AND" ? Condition.AND : Condition.OR;
				var criteria = new Criteria(d.Dimension, condition);
				criteria.Selections.AddRange(selection);
				return criteria;
			});

		private static IEnumerable<Criteria> GetMatrixCriteria(MatrixXml matrix)
		{
			// A query without a matrix contributes no criteria.
			if (matrix is null)
				return Enumerable.Empty<Criteria>();

			// Entity links from every criteria list in the matrix become one Code filter on the
			// matrix dimension.
			var selectedEntities = matrix.CriteriaList.SelectMany(c => c.Entities.Select(e => e.Link)).ToArray();
			return new[]{
				 GetPropertyCriteria(matrix.Dimension, "Code", SearchType.Any, selectedEntities) };
		}

		/// <summary>
		/// This method turns the list of selections in a cell comment into a query.
		/// The simple way without normalizing the criteria
		/// </summary>
		/// <param name="selections">The selections in the commment</param>
		/// <returns>A list of query criteria</returns>
		public static IEnumerable<Criteria> GetGroupingCriterion(IEnumerable<Selection> selections) =>
			selections.Select(s => GetPropertyCriteria(s.Dimension, s.Property, SearchType.Any, new[] { s.Value }));

		/// <summary>
		/// This normalised method turns the list of selections in a cell comment into a query
		/// </summary>
		/// <param name="databaseUtility">Database utility with information about the tenant's database.</param>
		/// <param name="queryXml">QueryXml object that contains settings for the query</param>
		/// <param name="restrictionXml">XML of the tenant's root restriction</param>
		/// <param name="selections">The selections in the commment</param>
		/// <returns>A list of query criteria</returns>
		public static IEnumerable<Criteria> GetNormalisedCriterion(IDatabaseUtility databaseUtility, QueryXml queryXml, NormalizedRestriction restrictionXml,
			IEnumerable<Selection> selections = null) => GetNormalisedCriterion(
				databaseUtility,
				queryXml,
				GetQueryCriterion(queryXml, restrictionXml)
					.Concat(GetGroupingCriterion(selections ?? Enumerable.Empty<Selection>())));

		/// <summary>
		/// Normalises the queryXml property selections with respect to the restriction
		/// </summary>
		/// <param name="databaseUtility">Database utility with information about the tenant's database.</param>
		/// <param name="queryXml">A query xml from the portal. query.xml returned from queryXmlService.GetQueryXml()</param>
		/// <param name="criterion">The criteria to normalise</param>
		/// <param name="condition">Condition that combines the criteria</param>
		/// <returns>A list of normalised query criteria</returns>
		public static IEnumerable<Criteria> GetNormalisedCriterion(IDatabaseUtility databaseUtility, QueryXml queryXml, IEnumerable<Criteria> criterion, Condition condition = Condition.AND)
		{
			// Flatten Properties and Entities into a simple list of dimension, property and values
			var normalisedCriterion = FlattenCriterion(databaseUtility, queryXml, criterion);

			// Filter out any unused entity criteria
			normalisedCriterion = CleanDimensionEntityCriterion(databaseUtility, queryXml, normalisedCriterion);

			// Remove any redundant criteria and convert remaining criteria to normalised criteria
			normalisedCriterion = NormaliseCriterion(databaseUtility, queryXml, normalisedCriterion, condition);

			return normalisedCriterion;
		}

		/// <summary>
		/// This normalised method replaces the selections in a normalised cell comment criteria list with a new list of selections
		/// </summary>
		/// <param name="databaseUtility">Database utility with information about the tenant's database.</param>
		/// <param name="queryXml">QueryXml object that contains settings for the query</param>
		/// <param name="normalisedCriterion">A normalised list of criteria from the portal. Normalised criteria queryXml.GetNormalisedCriterion()</param>
		/// <param name="selections">The selections in the commment</param>
		/// <returns>A list of normalised query criteria</returns>
		public static IEnumerable<Criteria> GetNormalisedCriterion(IDatabaseUtility databaseUtility, QueryXml queryXml, IEnumerable<Criteria> normalisedCriterion,
			IEnumerable<Selection> selections) => NormaliseCriterion(databaseUtility, queryXml,
				normalisedCriterion.Concat(GetGroupingCriterion(selections)));

		private static IEnumerable<Criteria> FlattenCriterion(IDatabaseUtility databaseUtility, QueryXml queryXml, IEnumerable<Criteria> criterion) =>
			criterion.SelectMany(c =>
				c.Type switch
				{
					CriteriaType.Entity => new[] { MapEntityCriteriaToPropertyCriteria(c) },
					CriteriaType.Property => new[] { GetPropertyCriteria(c) },
					CriteriaType.Group => GetGroupCriteriaOrPropertyCriterion(databaseUtility, queryXml, c),
					_ => Enumerable.Empty<Criteria>()
				});

		/// <summary>
		/// Groups that contain further groups are dropped, because only flat groups of property or
		/// entity criteria can be pushed down.
		/// </summary>
		private static IEnumerable<Criteria> GetGroupCriteriaOrPropertyCriterion(IDatabaseUtility databaseUtility, QueryXml queryXml, Criteria groupCriteria)
		{
			// Push grouping conditions down the stack if the dimensions are the same
			if (!groupCriteria.Selections.All(c => c.Type is CriteriaType.Property or CriteriaType.Entity))
				return Enumerable.Empty<Criteria>();

			// This recurses into the full normalisation with the group's own condition, so nested
			// groups are reduced by the same rules.
			var propertyCriteria = GetNormalisedCriterion(databaseUtility, queryXml, groupCriteria.Selections, groupCriteria.Condition).ToArray();
			// Under AND, or when at most one criteria remains, the normalised children can be
			// lifted into the parent list without changing the meaning. Under OR with several
			// children they must stay wrapped in an OR group.
			if (groupCriteria.Condition == Condition.AND || propertyCriteria.Length <= 1)
				return propertyCriteria;

			// Transform OR criteria combining all properties
			// [S:US] OR [S:EDI] -> [S:US OR EDI] OR ...
			var newGroup = new Criteria(groupCriteria.Dimension, Condition.OR);
			newGroup.Selections.AddRange(propertyCriteria);
			return new[] { newGroup };
		}

		/// <summary>
		/// This method will take a property criteria and normalise the properties.
		/// Any updates to this method will also require updates to the xslt/sql method Property()
		/// </summary>
		/// <param name="propertyCriteria">Property criteria.</param>
		private static Criteria GetPropertyCriteria(Criteria propertyCriteria)
		{
			// Search1 holds values joined by ';', and the criteria must have exactly one property
			// or Single throws.
			return GetPropertyCriteria(
				propertyCriteria.Dimension,
				propertyCriteria.Properties.Single().Name,
				propertyCriteria.SearchType,
				propertyCriteria.Search1.Split(';'),
				propertyCriteria.Search2);
		}

		/// <summary>
		/// This method will take a property criteria and normalise the properties.
		/// Any updates to this method will also require updates to the xslt/sql method Property()
		/// </summary>
		public static Criteria GetPropertyCriteria(string dimension, string property, SearchType searchType, IList<string> values, string search2 = null)
			=> new Criteria(dimension, property, searchType, GetSortedDistinctPropertyValues(values), string.IsNullOrEmpty(search2) ? null : search2);

		private static Criteria MapEntityCriteriaToPropertyCriteria(Criteria entityCriteria)
		{
			// Converts:
			// TimePeriod IN DATE:201806,.....
			// To:
			// TimePeriod:Code[0] IS 201806 OR TimePeriod:Code[0] IS ...
			var searchType = entityCriteria.Condition == Condition.ALL ? SearchType.Any : SearchType.In;
			return GetPropertyCriteria(entityCriteria.Dimension, "Code", searchType, entityCriteria.Entities.Select(e => e.Link).ToArray());
		}

		/// <summary>
		/// Removes entity filter values that are not entities of the dimension in the view mode.
		/// Criteria left without any values are removed
		/// </summary>
		/// <param name="databaseUtility">Database utility with information about the tenant's database.</param>
		/// <param name="queryXml">QueryXml object that contains settings for the query</param>
		/// <param name="criterion">An already flatten out criterion</param>
		/// <returns>The cleaned criteria</returns>
		private static IEnumerable<Criteria> CleanDimensionEntityCriterion(IDatabaseUtility databaseUtility, QueryXml queryXml, IEnumerable<Criteria> criterion) =>
			criterion.SelectMany(c =>
			{
				// Is not an entity criteria
				if (c.Type != CriteriaType.Property || c.Properties.Single().Name != "Code" ||
					// Can only clean Any and In criteria
					(c.SearchType != SearchType.Any && c.SearchType != SearchType.In) ||
					// Is not a known dimension
					databaseUtility.GetDimension(c.Dimension) is null)
				{
					// Criteria that are not Code filters with Any or In, or whose dimension is
					// unknown, pass through untouched because there is no entity list to check
					// them against.
					return new[] { c };
				}

				// Keep wildcard values and values that are entities of the dimension
				var allowedValues = databaseUtility.GetDimensionEntities(c.Dimension, queryXml.View.Mode);
				// The wildcard value is kept even when it is not an entity, so a wildcard
				// selection survives cleaning.
				var values = c.Search1.Split(';').Where(s => s == WILD_CARD_VALUE || allowedValues.Contains(s)).ToArray();

				// If no values remain then remove selection
				if (!values.Any())
				{
					// A criteria whose values are all unknown entities is removed entirely, not
					// left behind as an empty filter.
					return Enumerable.Empty<Criteria>();
				}

				// The values are resorted and deduplicated so that later string comparisons on
				// Search1 see one canonical form.
				c.Search1 = GetSortedDistinctPropertyValues(values);
				return new[] { c };
			});

		/// <summary>
		/// Executes the logic on the flatted out list of criteria.
		/// Potentially reduces the definition of a query and makes definitions comparable
		/// </summary>
		/// <param name="databaseUtility">Database utility with information about the tenant's database.</param>
		/// <param name="queryXml">QueryXml object that contains settings for the query</param>
		/// <param name="parsedCriterion">An already flatten out criterion</param>
		/// <param name="condition">Condition that combines the criteria</param>
		/// <returns>A list of normalised query criteria</returns>
		private static IEnumerable<Criteria> NormaliseCriterion(IDatabaseUtility databaseUtility, QueryXml queryXml, IEnumerable<Criteria> parsedCriterion, Condition condition = Condition.AND)
		{
			// Removes duplicate selections on the same dimension.
			// etc [TIME:201803 AND [TIME:201802 AND TIME:201801 ]] and [[TIME:201803 AND TIME:201802 ]AND TIME:201801 ]
			var criterion = parsedCriterion.Distinct(new EqualityComparer());

			// Combines or reduces criteria on the same dimension, property and search type
			criterion = ReduceDimensionPropertyCriterion(condition, criterion);

			// Remove criteria that select all entities of a dimension
			criterion = ReduceDimensionAllEntitiesCriterion(databaseUtility, queryXml.View.Mode, criterion);

			// With an AND condition, if a dimension has a single entity filter remove the other criteria on that dimension
			criterion = ReduceDimensionCriterion(condition, criterion);


			// With an AND condition, if a single entity filter exists on the root dimension remove the others in the group
			// For example "[ SA>Region:Code[0] IS US AND SA>Region:Code[1] IS AMER ]" to "[ SA>Region:Code[0] IS US ]"
			criterion = ReduceChildDimensionCriterion(databaseUtility, condition, criterion);

			// Sort the criteria here to make sure similar queries have the same order of criteria
			criterion = criterion.OrderBy(c => c, new NormaliseSortComparer());

			return criterion;
		}

		private static IEnumerable<Criteria> ReduceDimensionPropertyCriterion(Condition condition, IEnumerable<Criteria> criterion) =>
			// Group by dimension, property and searchtype
			criterion.GroupBy(c => (c.Type, c.SearchType, c.Dimension, c.Properties.SingleOrDefault()?.Name))
				.SelectMany(g =>
				{
					var (criteriaType, searchType, dimension, property) = g.Key;

					// Only property criteria with Any or In have value lists that can be compared
					// as sets; every other group passes through unchanged.
					if (criteriaType != CriteriaType.Property || searchType is not (SearchType.Any or SearchType.In))
					{
						return g;
					}

					// Which rule applies depends on the pairing of condition and search type. Any
					// under AND and In under OR keep only the narrowest criteria, while Any under
					// OR and In under AND merge all values into one criteria.
					return (condition, searchType) switch
					{
						(Condition.OR, SearchType.In) or (Condition.AND, SearchType.Any) =>
						// Remove criteria whose values contain all values of another criteria on the same dimension and property
						g.Where(c => !g.Any(cc => c.Search1 != cc.Search1 && !cc.Search1.Split(';').Except(c.Search1.Split(';')).Any())),
						(Condition.OR, SearchType.Any) or (Condition.AND, SearchType.In) =>
						// Combines them into 1
						new[] { GetPropertyCriteria(dimension, property, searchType, g.SelectMany(c => c.Search1.Split(';')).ToArray()) },
						_ => g.ToArray(),
					};
				});

		private static IEnumerable<Criteria> ReduceDimensionAllEntitiesCriterion(IDatabaseUtility databaseUtility, string mode, IEnumerable<Criteria> criterion) =>
			criterion.Where(c =>
			{
				if (!IsEntityCriteria(c) || databaseUtility.GetDimension(c.Dimension) is null)
					return true;

				var (allEntities, allEntitiesWithKey) = databaseUtility.GetDimensionEntitiesPropertyValuesStrings(c.Dimension, mode);

				// A criteria that names every entity of the dimension, with or without keys,
				// filters nothing, so it is dropped. This relies on Search1 already being sorted
				// and distinct, as both sides must be built the same way for the string compare to
				// match.
				return c.Search1 != allEntities && c.Search1 != allEntitiesWithKey;
			});

		/// <summary>
		/// These reductions are only valid under AND; under OR every criteria is returned as given.
		/// </summary>
		private static IEnumerable<Criteria> ReduceDimensionCriterion(Condition condition, IEnumerable<Criteria> criterion) => condition != Condition.AND ? criterion :
			// Group by dimension
			criterion.GroupBy(c => c.Dimension)
				.SelectMany(g =>
				{
					// Under AND, one single entity filter on a dimension already narrows it to
					// that entity, so the other criteria on that dimension are dropped. The first
					// such filter wins.
					var selected = g.FirstOrDefault(IsSingleEntityCriteria);

					// return everything if nothing is found otherwise the single entity filter
					return selected is null ? g.ToArray() : new[] { selected };
				});

		/// <summary>
		///  If a dimension has a child entities and criteria set on both the child and parent reduce the criteria to just the child
		/// </summary>
		private static IEnumerable<Criteria> ReduceChildDimensionCriterion(IDatabaseUtility databaseUtility, Condition condition, IEnumerable<Criteria> criterion) => condition != Condition.AND ? criterion :
			// Group by the root dimension
			criterion.GroupBy(c => (databaseUtility.GetDimension(c.Dimension)?.Parent ?? databaseUtility.GetDimension(c.Dimension)?.Name ?? c.Dimension))
				.SelectMany(g =>
				{
					// If we are looking at a group of dimensions
					// select criteria that are a single dimension entity filter criteria and on the same dimension is the root
					var dimension = g.Key;
					// Only a single entity filter on the root dimension itself can replace the
					// others in its group.
					var selected = g.FirstOrDefault(c => IsSingleEntityCriteria(c) && c.Dimension == dimension);

					// return everything if nothing is found otherwise the single entity filter
					return selected is null ? g.ToArray() : new[] { selected };
				});

		private static bool IsEntityCriteria(Criteria criteria) => criteria.Type == CriteriaType.Property && criteria.SearchType == SearchType.Any && criteria.Properties.Single().Name == "Code";

		private static bool IsSingleEntityCriteria(Criteria criteria) => IsEntityCriteria(criteria) && criteria.Search1.Split(';').Length == 1;

		public static string GetSortedDistinctPropertyValues(IEnumerable<string> values) => NormalizedRestriction.SortedDistinctPropertyValues(values);

		public class EqualityComparer : EqualityWithToleranceComparer<Criteria>, IEqualityComparer<Criteria>
		{
			public EqualityComparer() : base(ComparisonTolerance.None)
			{
			}

			public bool Equals(Criteria x, Criteria y) => base.Equals(x, y);

			/// <summary>
			/// The hash code comes from the Criteria itself, so it has to agree with the
			/// tolerance-free equality for Distinct to find duplicates.
			/// </summary>
			public int GetHashCode(Criteria obj) => obj.GetHashCode();
		}



	}
}
