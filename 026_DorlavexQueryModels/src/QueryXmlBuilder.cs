/*
 * Wraps a QueryXml in a fluent builder. Each public method edits the wrapped object's view, chart,
 * UI, column, matrix or selection data in place and returns the same builder, so calls chain, and
 * the implicit conversion at the end hands back that very object. All methods share this one
 * instance, so a later call overwrites an earlier one for the same setting, and the period methods
 * reset the competing period fields. Selections are the one area with merge logic: AddSelection
 * combines criteria on the same dimension into an And group, while the plain With selection
 * methods append directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.QueryModels
{
	public class QueryXmlBuilder
	{
		public QueryXmlBuilder()
		{
			QueryXml = new QueryXml();
		}

		/// <summary>
		/// Wraps the given instance rather than a copy, so every builder call also changes the
		/// caller's object.
		/// </summary>
		public QueryXmlBuilder(QueryXml queryXml)
		{
			QueryXml = queryXml;
		}

		public QueryXml QueryXml { get; private set; }

		/// <summary>
		/// Creates the count-measure list on first use and appends without checking for an existing
		/// measure of the same name. WithCountMeasures, by contrast, replaces the whole list.
		/// </summary>
		public QueryXmlBuilder AddCountMeasure(string dimensionName)
		{
			if (QueryXml.View.CountMeasures == null)
			{
				QueryXml.View.CountMeasures = new List<CountMeasure>();
			}
			QueryXml.View.CountMeasures.Add(new CountMeasure
			{
				Name = dimensionName
			});
			return this;
		}

		public QueryXmlBuilder AddCustomColumn(QueryXml.Column column)
		{
			QueryXml.Columns.Add(column);
			return this;
		}

		/// <summary>
		/// Sends the criterion to LockSelections through AddSelection, where it is merged with any
		/// existing lock criterion for the same dimension.
		/// </summary>
		public QueryXmlBuilder AddEntityLockSelection(string dimension, params string[] values)
		{
			AddEntitySelection(dimension, true, values);
			return this;
		}

		public QueryXmlBuilder AddEntitySelection(string dimension, params string[] values)
		{
			AddEntitySelection(dimension, false, values);
			return this;
		}

		/// <summary>
		/// Builds a single Equal criterion of type Entity that lists all given values. An empty
		/// values array still adds a criterion, with no entities.
		/// </summary>
		public QueryXmlBuilder AddEntitySelection(string dimension, bool isLockSelection, params string[] values)
		{
			AddSelection(new QueryXml.Criteria
			{
				Condition = QueryXml.Condition.Equal,
				Dimension = dimension,
				Entities = values.Select(v => new QueryXml.Entity(v)).ToList(),
				Type = QueryXml.CriteriaType.Entity
			}, isLockSelection);
			return this;
		}

		public QueryXmlBuilder AddMeasure(string measure)
		{
			QueryXml.View.Measures.Add(new QueryXml.Measure(measure));
			return this;
		}

		/// <summary>
		/// Keeps only the year, month and day of start and end; the time of day is dropped. The
		/// Function data point rides on a Measure criterion, which then goes through AddSelection's
		/// per-dimension merging.
		/// </summary>
		public QueryXmlBuilder AddMeasureSelection(QueryXml.Condition condition, string dimension, string value, string stream, string measure, DateTime start, DateTime end, string periodType)
		{
			var dataPoint = new QueryXml.DataPoint
			{
				Kind = "Function",
				Measure = new QueryXml.Measure(measure),
				MomentEnd = new QueryXml.Moment(end.Year, end.Month, end.Day),
				MomentStart = new QueryXml.Moment(start.Year, start.Month, start.Day),
				PeriodType = periodType,
				Stream = new QueryXml.Stream(stream)
			};

			var criteria = new QueryXml.Criteria
			{
				Condition = condition,
				DataPointBase = dataPoint,
				Dimension = dimension,
				Type = QueryXml.CriteriaType.Measure,
				Value = value
			};

			AddSelection(criteria);
			return this;
		}

		/// <summary>
		/// Returns early when Levels already contains an equal level, as judged by Level's own
		/// equality. A new level also gets Code and Name properties for its dimension, but only if
		/// no property list for that dimension exists yet.
		/// </summary>
		public QueryXmlBuilder AddNestedLevel(string dimensionName)
		{
			var level = new QueryXml.Level { Name = dimensionName };
			if (QueryXml.View.Levels.Contains(level))
			{
				return this;
			}
			QueryXml.View.Levels.Add(level);

			var propertyList = new QueryXml.PropertyList { Dimension = dimensionName };
			AddCodeAndNameProperties(propertyList);
			return this;
		}

		public QueryXmlBuilder AddPropertySelection(string dimension, string property, QueryXml.SearchType searchType, string value)
		{
			AddSelection(new QueryXml.Criteria(dimension, property, searchType, value, null));
			return this;
		}

		/// <summary>
		/// Keeps one top-level criterion per dimension. On a clash, an existing And group absorbs
		/// the new criterion; any other existing criterion is replaced by a new And group holding
		/// both. Example: Region=A then Region=B yields one group [A, B], and a later Region=C is
		/// appended to that group. Both lists are created on demand even when only one is used.
		/// </summary>
		public QueryXmlBuilder AddSelection(QueryXml.Criteria selection, bool isLockSelection = false)
		{
			QueryXml.Selections = QueryXml.Selections ?? new SelectionsList();
			QueryXml.LockSelections = QueryXml.LockSelections ?? new SelectionsList();

			var selectionsList = isLockSelection
				? QueryXml.LockSelections
				: QueryXml.Selections;

			if (selectionsList.Any(s => s.Dimension == selection.Dimension))
			{
				// Single depends on the one-per-dimension rule above and throws if more than one
				// criterion for the dimension is present.
				var currentSelection = selectionsList.Single(s => s.Dimension == selection.Dimension);
				if (currentSelection.Type == QueryXml.CriteriaType.Group &&
					currentSelection.Condition == QueryXml.Condition.And)
				{
					currentSelection.Selections.Add(selection);
				}
				else
				{
					// Removing and re-adding moves the merged group to the end of the list.
					selectionsList.Remove(currentSelection);
					var newSelection = new QueryXml.Criteria(selection.Dimension, QueryXml.Condition.And);
					newSelection.Selections.Add(currentSelection);
					newSelection.Selections.Add(selection);
					selectionsList.Add(newSelection);
				}
			}
			else
			{
				selectionsList.Add(selection);
			}
			return this;
		}

		/// <summary>
		/// Sets the view kind, property concatenation and chart type together and leaves any chart
		/// options as they were.
		/// </summary>
		public QueryXmlBuilder AsBarChart()
		{
			QueryXml.View.Kind = "Chart";
			QueryXml.View.ConcatenateProperties = true;
			QueryXml.Chart.Type = "BarChart";
			return this;
		}

		/// <summary>
		/// Unlike AsBarChart, this replaces the chart options with a single Summary=Count entry.
		/// </summary>
		public QueryXmlBuilder AsSummaryChart()
		{
			QueryXml.View.Summary = true;
			QueryXml.Chart.Type = "Summary";
			QueryXml.Chart.Options = new XmlDictionary<string, string> { { "Summary", "Count" } };
			QueryXml.View.Kind = "Chart";
			return this;
		}

		public QueryXmlBuilder ClearColumns()
		{
			QueryXml.Columns.Clear();
			return this;
		}

		/// <summary>
		/// Clears only the ID and the name; BudgetPeriod and IncludeCurrentYearEarnings on the same
		/// statement are left untouched.
		/// </summary>
		public QueryXmlBuilder ClearFinancialStatementInfo()
		{
			QueryXml.View.FinancialStatement.StatementID = 0;
			QueryXml.View.FinancialStatement.StatementName = null;
			return this;
		}

		public QueryXmlBuilder ClearLevels()
		{
			QueryXml.View.Levels.Clear();
			return this;
		}

		public QueryXmlBuilder ClearProperties()
		{
			QueryXml.View.PropertyLists.Clear();
			return this;
		}

		public QueryXmlBuilder Descending()
		{
			QueryXml.View.SortDescending = true;
			return this;
		}

		public QueryXmlBuilder SortAscending()
		{
			QueryXml.View.SortDescending = false;
			return this;
		}

		public QueryXmlBuilder WithActivityFilter(string activityFilter)
		{
			QueryXml.View.Filter = activityFilter;
			return this;
		}

		public QueryXmlBuilder WithAverageRow(bool averageRow = true)
		{
			QueryXml.View.AverageRow = averageRow;
			return this;
		}

		/// <summary>
		/// Switches the view to a saved base period. It clears the defined-period ID and name and
		/// turns off default-period use, so no competing period setting remains on the view.
		/// </summary>
		public QueryXmlBuilder WithBasePeriod(QueryXml.Period basePeriod)
		{
			QueryXml.View.DefinedPeriodID = 0;
			QueryXml.View.UseDefaultPeriod = false;
			QueryXml.View.DefinedPeriod = null;
			QueryXml.View.UseSavedPeriod = true;
			QueryXml.View.BasePeriod = basePeriod;
			return this;
		}

		public QueryXmlBuilder WithBudgetMappings(params string[] budgetMappings)
		{
			QueryXml.View.BudgetMappings = budgetMappings.ToList();
			return this;
		}

		public QueryXmlBuilder WithCalendar(string calendarName)
		{
			QueryXml.View.Calendar = calendarName;
			return this;
		}

		/// <summary>
		/// Replaces all property lists with one Code and Name list for the dimension. Because the
		/// lists were just cleared, AddCodeAndNameProperties never skips here.
		/// </summary>
		public QueryXmlBuilder WithCodeAndNameProperties(string dimension)
		{
			QueryXml.View.PropertyLists.Clear();
			var cap = new QueryXml.PropertyList() { Dimension = dimension };
			AddCodeAndNameProperties(cap);
			return this;
		}

		/// <summary>
		/// Does the same with a list that carries no dimension.
		/// </summary>
		public QueryXmlBuilder WithCodeAndNameProperties()
		{
			QueryXml.View.PropertyLists.Clear();
			var cap = new QueryXml.PropertyList();
			AddCodeAndNameProperties(cap);
			return this;
		}

		/// <summary>
		/// Appends to the dimension's list without checking for an existing Code entry, so two
		/// calls yield two Code properties.
		/// </summary>
		public QueryXmlBuilder WithCodeProperty(string dimension)
		{
			var propertyList = FindOrCreatePropertyList(dimension);
			propertyList.Properties.Add(new QueryXml.Property { Name = "Code", Code = true });
			return this;
		}

		public QueryXmlBuilder WithConditionalFormatting(ConditionalFormatting conditionalFormatting)
		{
			QueryXml.ConditionalFormatting = conditionalFormatting;
			return this;
		}

		public QueryXmlBuilder WithCountMeasure(string dimensionName)
		{
			return WithCountMeasures(dimensionName);
		}

		/// <summary>
		/// Replaces the count measures outright; WithCountMeasure is the one-name form of this.
		/// </summary>
		public QueryXmlBuilder WithCountMeasures(params string[] dimensionNames)
		{
			QueryXml.View.CountMeasures = dimensionNames
				.Select(dimensionName => new CountMeasure
				{
					Name = dimensionName
				})
				.ToList();

			return this;
		}

		/// <summary>
		/// Setting the period by name zeroes the ID, and WithDefinedPeriodID nulls the name, so
		/// after either call only one identifier remains. UseSavedPeriod and BasePeriod are not
		/// touched.
		/// </summary>
		public QueryXmlBuilder WithDefinedPeriod(string definedPeriod)
		{
			QueryXml.View.DefinedPeriod = definedPeriod;
			QueryXml.View.UseDefaultPeriod = false;
			QueryXml.View.DefinedPeriodID = 0;
			return this;
		}

		public QueryXmlBuilder WithDefinedPeriodID(int definedPeriodID)
		{
			QueryXml.View.DefinedPeriodID = definedPeriodID;
			QueryXml.View.UseDefaultPeriod = false;
			QueryXml.View.DefinedPeriod = null;
			return this;
		}

		public QueryXmlBuilder WithDimension(string dimension)
		{
			QueryXml.View.Dimension = dimension;
			return this;
		}

		/// <summary>
		/// Adds each requested name as a transaction property bound to this dimension, unless a
		/// property with that name already exists for it. Except also drops repeats, so ("Name",
		/// "Name") adds Name once.
		/// </summary>
		public QueryXmlBuilder WithDimensionPropertiesAsTransactionProperties(string dimension, params string[] propNames)
		{
			var existingProps = QueryXml.View.TransactionProperties
				.Where(tp => tp.Dimension == dimension && (propNames.Contains(tp.Name)
					|| propNames.Contains("Code") && tp.Code))
				.Select(p => p.Name);

			var propsToAdd = propNames.Except(existingProps);

			foreach (var propName in propsToAdd)
				AddTransactionProperty(propName, dimension);

			return this;
		}

		/// <summary>
		/// A null list leaves the lock selections untouched; otherwise
		/// QueryXml.ApplyEntityLockSelection does the work.
		/// </summary>
		public QueryXmlBuilder WithEntityLockSelections(string dimension, List<string> entitySelections)
		{
			if (entitySelections != null)
			{
				QueryXml.ApplyEntityLockSelection(dimension, entitySelections);

			}
			return this;
		}

		public QueryXmlBuilder WithEntitySelections(string dimension, List<string> entitySelections)
		{
			if (entitySelections != null)
			{
				QueryXml.ApplyEntitySelection(dimension, entitySelections);
			}
			return this;
		}

		public QueryXmlBuilder WithFinancialStatement(FinancialStatement financialStatement)
		{
			QueryXml.View.FinancialStatement = financialStatement;
			return this;
		}

		/// <summary>
		/// These statement methods each replace the whole FinancialStatement with a new one holding
		/// only their own values, so they do not combine. For example, WithFinancialStatementByName
		/// followed by WithIncludeCurrentYearEarnings loses the name.
		/// </summary>
		public QueryXmlBuilder WithFinancialStatementBudgetPeriod(QueryXml.Period budgetPeriod)
		{
			QueryXml.View.FinancialStatement = new FinancialStatement { BudgetPeriod = budgetPeriod };
			return this;
		}

		public QueryXmlBuilder WithFinancialStatementByName(string statementName)
		{
			QueryXml.View.FinancialStatement = new FinancialStatement { StatementName = statementName };
			return this;
		}

		public QueryXmlBuilder WithFinancialStatementByNameAndID(string statementName, int statementID)
		{
			QueryXml.View.FinancialStatement = new FinancialStatement { StatementName = statementName, StatementID = statementID };
			return this;
		}

		public QueryXmlBuilder WithFormat(string format)
		{
			QueryXml.View.Format = format;
			return this;
		}

		public QueryXmlBuilder WithHideTotal(bool hideTotal)
		{
			QueryXml.View.HideTotal = hideTotal;
			return this;
		}

		public QueryXmlBuilder WithIncludeLastPeriod(bool includeLastPeriod)
		{
			QueryXml.View.IncludeLastPeriod = includeLastPeriod;
			return this;
		}

		public QueryXmlBuilder WithIncludePeriods(bool includePeriods)
		{
			QueryXml.View.IncludePeriods = includePeriods;
			return this;
		}

		public QueryXmlBuilder WithIncludePrevious(bool includePrevious)
		{
			QueryXml.View.IncludePrevious = includePrevious;
			return this;
		}

		public QueryXmlBuilder WithIncludePriorPrevious(bool includePriorPrevious)
		{
			QueryXml.View.IncludePriorPrevious = includePriorPrevious;
			return this;
		}

		public QueryXmlBuilder WithIncludeStream(bool includeStream)
		{
			QueryXml.View.IncludeStream = includeStream;
			return this;
		}

		public QueryXmlBuilder WithIncludeVariance(bool includeVariance)
		{
			QueryXml.View.IncludeVariance = includeVariance;
			return this;
		}

		public QueryXmlBuilder WithIsSparklinesColumns(List<bool> isSparklinesColumns)
		{
			QueryXml.UI.IsSparklinesColumns = isSparklinesColumns;
			return this;
		}

		public QueryXmlBuilder WithKind(string kind)
		{
			QueryXml.View.Kind = kind;
			return this;
		}

		/// <summary>
		/// A null argument keeps the current lock selections.
		/// </summary>
		public QueryXmlBuilder WithLockSelections(SelectionsList lockSelections)
		{
			if (lockSelections != null)
			{
				QueryXml.LockSelections = lockSelections;
			}
			return this;
		}

		public QueryXmlBuilder WithMarketDimension(string marketDimension)
		{
			QueryXml.View.MarketDimension = marketDimension;
			return this;
		}

		/// <summary>
		/// Builds one criterion per entity on the matrix dimension. It then installs the matrix
		/// through WithMatrixXml with the default caption, which overwrites any caption set
		/// earlier.
		/// </summary>
		public QueryXmlBuilder WithMatrix(string matrixDimension, params string[] matrixEntities)
		{
			var matrixXml = new QueryXml.MatrixXml(matrixDimension);
			foreach (var item in matrixEntities)
			{
				var criteria = new QueryXml.Criteria(matrixDimension, item);
				matrixXml.CriteriaList.Add(criteria);
			}
			return WithMatrixXml(matrixXml);
		}

		public QueryXmlBuilder WithMatrixCaption(string matrixCaption)
		{
			QueryXml.View.MatrixCaption = matrixCaption;
			return this;
		}

		/// <summary>
		/// Also sets the caption, so WithMatrixCaption must be called after this to take effect.
		/// </summary>
		public QueryXmlBuilder WithMatrixXml(QueryXml.MatrixXml matrixXml, string matrixCaption = "CodeAndFirstProperty")
		{
			QueryXml.Matrix = matrixXml;
			QueryXml.View.MatrixCaption = matrixCaption;
			return this;
		}

		/// <summary>
		/// Example: measures [Sales, Cost] followed by WithMeasure("Qty") become [Qty, Cost]. Use
		/// WithMeasures to replace the whole list.
		/// </summary>
		public QueryXmlBuilder WithMeasure(string measure)
		{
			if (!QueryXml.View.Measures.Any())
			{
				// create if empty
				QueryXml.View.Measures = new List<QueryXml.Measure> { new QueryXml.Measure() };
			}
			// set measure, only will change exsisting measures.
			QueryXml.View.Measures.First().Name = measure;
			return this;
		}

		/// <summary>
		/// Appends directly, without AddSelection's per-dimension merging.
		/// </summary>
		public QueryXmlBuilder WithMeasureLockSelection(QueryXml.Criteria measureSelection)
		{
			QueryXml.LockSelections.Add(measureSelection);
			return this;
		}

		/// <summary>
		/// Also appends directly to Selections, bypassing the And-group merging.
		/// </summary>
		public QueryXmlBuilder WithMeasureSelection(QueryXml.Criteria measureSelection)
		{
			QueryXml.Selections.Add(measureSelection);
			return this;
		}

		public QueryXmlBuilder WithMeasures(params string[] measures)
		{
			QueryXml.View.Measures = measures.Select(measure => new QueryXml.Measure { Name = measure }).ToList();
			return this;
		}

		public QueryXmlBuilder WithMode(string mode)
		{
			QueryXml.View.Mode = mode;
			return this;
		}

		public QueryXmlBuilder WithMonthToDate(bool mtdEnabled)
		{
			QueryXml.View.MonthToDate = mtdEnabled;
			return this;
		}

		public QueryXmlBuilder WithNoCountMeasures()
		{
			QueryXml.View.CountMeasures.Clear();
			return this;
		}

		public QueryXmlBuilder WithNoMeasures()
		{
			QueryXml.View.Measures.Clear();
			return this;
		}

		/// <summary>
		/// Clears every property list and installs one for the dimension: an optional Code entry
		/// first, then the named properties in order, with duplicates kept.
		/// </summary>
		public QueryXmlBuilder WithPropertiesForOneDimensionOnly(string dimension, bool includeCode, params string[] propertyNames)
		{
			QueryXml.View.PropertyLists.Clear();
			var p = new QueryXml.PropertyList(dimension);

			if (includeCode)
			{
				p.Properties.Add(new QueryXml.Property { Code = true, Name = "Code" });
			}

			foreach (var item in propertyNames)
			{
				p.Properties.Add(new QueryXml.Property { Name = item });
			}

			QueryXml.View.PropertyLists.Add(p);
			return this;
		}

		/// <summary>
		/// Adds to the dimension's existing list, or to a new one, without deduplicating.
		/// </summary>
		public QueryXmlBuilder WithProperty(string dimension, string property)
		{
			var propertyList = FindOrCreatePropertyList(dimension);
			propertyList.Properties.Add(new QueryXml.Property { Name = property });
			return this;
		}

		public QueryXmlBuilder WithSelections(QueryXml.Criteria item)
		{
			QueryXml.Selections.Add(item);
			return this;
		}

		public QueryXmlBuilder WithIncludeCurrentYearEarnings(bool includeCurrentYearEarnings)
		{
			QueryXml.View.FinancialStatement = new FinancialStatement
			{
				IncludeCurrentYearEarnings = includeCurrentYearEarnings
			};
			return this;
		}

		public QueryXmlBuilder WithShowNetZero(bool showNetZero)
		{
			QueryXml.View.ShowNetZero = showNetZero;
			return this;
		}

		/// <summary>
		/// The showOthers argument is stored in the view's ShowPareto flag.
		/// </summary>
		public QueryXmlBuilder WithShowOthers(bool showOthers)
		{
			QueryXml.View.ShowPareto = showOthers;
			return this;
		}

		public QueryXmlBuilder WithShowPeriods(bool showPeriods)
		{
			QueryXml.UI.ShowPeriods = showPeriods;
			return this;
		}

		public QueryXmlBuilder WithShowSum(bool showSum)
		{
			QueryXml.View.ShowSum = showSum;
			return this;
		}

		/// <summary>
		/// Replaces all measures with just this one, unlike WithMeasure, which renames only the
		/// first.
		/// </summary>
		public QueryXmlBuilder WithSingleMeasure(string measure)
		{
			return WithMeasures(measure);
		}

		public QueryXmlBuilder WithSortColumn(int sortColumn)
		{
			QueryXml.View.SortColumn = sortColumn;
			return this;
		}

		public QueryXmlBuilder WithSortDescending(bool sortDescending)
		{
			QueryXml.View.SortDescending = sortDescending;
			return this;
		}

		public QueryXmlBuilder WithSortInformation(SortInformation sortInformation)
		{
			QueryXml.View.SortInformation = sortInformation;
			return this;
		}

		public QueryXmlBuilder WithStream(string stream)
		{
			QueryXml.View.Stream = stream;
			return this;
		}

		public QueryXmlBuilder WithStreamPeriod(QueryXml.Period streamPeriod)
		{
			QueryXml.View.StreamPeriod = streamPeriod;
			return this;
		}

		public QueryXmlBuilder WithSummary(bool isSummary = true)
		{
			QueryXml.View.Summary = isSummary;
			return this;
		}
		public QueryXmlBuilder WithTotalAsAverage(bool totalAsAverage)
		{
			QueryXml.View.TotalAsAverage = totalAsAverage;
			return this;
		}

		/// <summary>
		/// Adds names not already present among properties with a blank dimension. Dimension-bound
		/// properties of the same name do not count as present.
		/// </summary>
		public QueryXmlBuilder WithTransactionProperties(params string[] propNames)
		{
			var existingProps = QueryXml.View.TransactionProperties
				.Where(tp => string.IsNullOrWhiteSpace(tp.Dimension) && (propNames.Contains(tp.Name)
					|| propNames.Contains("Code") && tp.Code))
				.Select(p => p.Name);

			var propsToAdd = propNames.Except(existingProps);

			foreach (var propName in propsToAdd)
				AddTransactionProperty(propName);

			return this;
		}

		public QueryXmlBuilder WithUseDefaultPeriod(bool useDefaultPeriod)
		{
			QueryXml.View.UseDefaultPeriod = useDefaultPeriod;
			return this;
		}

		public QueryXmlBuilder WithUseSavedPeriod(bool useSavedPeriod = true)
		{
			QueryXml.View.UseSavedPeriod = useSavedPeriod;
			return this;
		}

		public QueryXmlBuilder WithVariancePeriod(QueryXml.Period variancePeriod)
		{
			QueryXml.View.VariancePeriod = variancePeriod;
			return this;
		}

		/// <summary>
		/// Replaces the whole variance stream list with this single stream.
		/// </summary>
		public QueryXmlBuilder WithVarianceStream(string varianceStream)
		{
			return WithVarianceStreams(new[] { varianceStream });
		}

		[Obsolete("use overload with params string[] instead of List<string>")]
		public QueryXmlBuilder WithVarianceStreams(List<string> varianceStreams)
		{
			return WithVarianceStreams(varianceStreams.ToArray());
		}

		public QueryXmlBuilder WithVarianceStreams(params string[] varianceStreams)
		{
			QueryXml.View.VarianceStreams = varianceStreams.Select(varianceStream => new QueryXml.Stream { Name = varianceStream }).ToList();
			return this;
		}

		public QueryXmlBuilder WithVarianceWithColumns(bool varianceWithColumns = true)
		{
			QueryXml.View.VarianceWithColumns = varianceWithColumns;
			return this;
		}

		public QueryXmlBuilder WithoutBudgetMappings()
		{
			QueryXml.View.BudgetMappings.Clear();
			return this;
		}

		/// <summary>
		/// Leaves the view unchanged if a list for the same dimension already exists, with null
		/// matching null. In that case the passed list is discarded without being filled.
		/// </summary>
		private void AddCodeAndNameProperties(QueryXml.PropertyList propertyList)
		{
			if (QueryXml.View.PropertyLists.Any(queryPropertyList => queryPropertyList.Dimension == propertyList.Dimension))
			{
				return;
			}

			propertyList.Properties.Add(new QueryXml.Property { Code = true, Name = "Code" });
			propertyList.Properties.Add(new QueryXml.Property { Name = "Name" });
			QueryXml.View.PropertyLists.Add(propertyList);
		}

		/// <summary>
		/// Flags the property as a code property exactly when its name is Code.
		/// </summary>
		private void AddTransactionProperty(string propName, string dimensionName = null)
		{
			QueryXml.View.TransactionProperties.Add(new QueryXml.Property
			{
				Code = (propName == "Code"),
				Dimension = dimensionName,
				Name = propName
			});
		}

		/// <summary>
		/// Matches the first list with an equal Dimension. A newly created list is appended to the
		/// view, so later calls find it.
		/// </summary>
		private QueryXml.PropertyList FindOrCreatePropertyList(string dimension)
		{
			var propertyList = QueryXml.View.PropertyLists
				.FirstOrDefault(p => p.Dimension == dimension);

			if (propertyList == null)
			{
				propertyList = new QueryXml.PropertyList() { Dimension = dimension };
				QueryXml.View.PropertyLists.Add(propertyList);
			}

			return propertyList;
		}

		/// <summary>
		/// Returns the wrapped instance itself, so further builder calls still change an object
		/// that has already been handed out.
		/// </summary>
		public static implicit operator QueryXml(QueryXmlBuilder builder)
		{
			return builder.QueryXml;
		}
	}
}
