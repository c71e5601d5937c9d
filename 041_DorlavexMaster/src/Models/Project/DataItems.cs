/*
 * Holds one data item's configuration (source, name, filters, mappings, transformed columns and
 * budget settings). It turns the filters into a parameterised SQL condition and checks the budget
 * settings for consistency. GetFilterClauses goes through each filter and picks a value parser
 * from the filter's data type. It then emits a clause that uses generated @filterv tokens, handing
 * equality conditions to FormatEqualStatement, and caches the result on the instance. Validate
 * merges the budget or non-budget checks with a count of date-field mappings into one Result.
 * Setting id copies the value into each transformed column already in transformedColumns, so those
 * columns should be assigned before id.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Master.Models.Project
{
    public class DataItems
    {
        /// <summary>
        /// Built on the first GetFilterClauses call and returned as-is on every later call; nothing
        /// in this class resets it, so later changes to filters are not reflected.
        /// </summary>
        private AndFilterClauses _filterClausesCache;
        private int _nextId;
        public int id
        {
            get => _id;
            set
            {
                _id = value;

                // Only columns present at this moment are updated; a column added afterwards keeps
                // whatever sourceItemID it already had.
                foreach (var transformedColumn in transformedColumns)
                {
                    transformedColumn.sourceItemID = _id;
                }
            }
        }
        private int _id;
        public bool asBudgetItem { get; set; }

        /// <summary>
        /// A new OptimisedDataItemFilters wrapping this instance is created on every read.
        /// </summary>
        [JsonIgnore]
        public IDataItemFilters Filters => new OptimisedDataItemFilters(this);

        public Dorlavex.Constants.BudgetSplitType budgetSplitType { get; set; }
        public int? workingDayCalendarID { get; set; }
        public string workingDayCalendarName { get; set; }

        [JsonIgnore]
        public bool IsMappedToAChildDimension { get; set; } = false;

        public Guid? correlationId { get; set; }

        /// <summary>
        /// SingleOrDefault throws if more than one mapping has Type "DateField"; Validate reports
        /// that case as an error. No matching mapping gives Maybe.None.
        /// </summary>
        [JsonIgnore]
        public Maybe<Mapping> DateFieldMapping => mappings.SingleOrDefault(m => m.Type == "DateField") switch
        {
            null => Maybe.None,
            var dateMapping => dateMapping,
        };

        public AndFilterClauses GetFilterClauses()
        {
            if (_filterClausesCache != null)
                return _filterClausesCache;

            // A null or empty filter list caches and returns an empty AndFilterClauses, so callers
            // always get a non-null result.
            if (filters == null || !filters.Any())
            {
                _filterClausesCache = new AndFilterClauses();
                return _filterClausesCache;
            }

            var filterClauses = new List<string>();
            var sqlParameters = new List<SqlParameter>();
            // The lambda captures _nextId, so the token numbers keep counting across every filter
            // in this call.
            var tokenGenerator = new Func<string>(() => $"@filterv{_nextId++}");
            foreach (var filter in filters)
            {
                // The parser is chosen by the lowercased dataType; unknown types pass the raw
                // string through, and dates and numbers are parsed with the invariant culture, so
                // "1.5" is always one and a half.
                var stringParserToTheCorrectTypeForThisColumn = filter.dataType.ToLowerInvariant() switch
                {
                    "boolean" => new Func<string, object>(s => {
                        // "0" and "1" map to false and true; any other text goes to bool.Parse,
                        // which accepts "true" or "false" in any letter case and throws otherwise.
                        if (s.Trim() == "0" || s.Trim() == "1")
                            return Convert.ToBoolean(int.Parse(s));
                        else
                            return bool.Parse(s); 
                    }),
                    "date" or "datetime" => s => DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture),
                    "number" => s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture),
                    _ => s => s
                };

                // Doubling ] keeps the name inside the bracketed identifier, e.g. property "a]b"
                // becomes item.[a]]b].
                var column = filter.property?.Replace("]", "]]");

                // The condition is lowercased and both spaced and joined spellings are accepted;
                // an unrecognised condition adds no clause and no parameter.
                switch (filter.condition.ToLower())
                {
                    case "like":
                        // The parsed value is interpolated between % signs, so the parameter is
                        // always a string: value "abc" becomes "%abc%", a substring match.
                        var likeSqlParameterToken = tokenGenerator();
                        filterClauses.Add("item.[" + column + "] like " + likeSqlParameterToken);
                        sqlParameters.Add(new SqlParameter(likeSqlParameterToken, $"%{stringParserToTheCorrectTypeForThisColumn(filter.value)}%"));
                        break;
                    case "not like":
                    case "notlike":
                        var notLikeSqlParameterToken = tokenGenerator();
                        filterClauses.Add("item.[" + column + "] not like " + notLikeSqlParameterToken);
                        sqlParameters.Add(new SqlParameter(notLikeSqlParameterToken, $"%{stringParserToTheCorrectTypeForThisColumn(filter.value)}%"));
                        break;
                    case "between":
                        // Two tokens are drawn in order, so the lower bound gets the smaller
                        // number; SQL BETWEEN includes both ends.
                        var betweenSqlParameterToken1 = tokenGenerator();
                        var betweenSqlParameterToken2 = tokenGenerator();
                        filterClauses.Add("item.[" + column + "] between " + betweenSqlParameterToken1 + " and " + betweenSqlParameterToken2);
                        sqlParameters.Add(new SqlParameter(betweenSqlParameterToken1, stringParserToTheCorrectTypeForThisColumn(filter.value))); // min value comes through in the value property
                        sqlParameters.Add(new SqlParameter(betweenSqlParameterToken2, stringParserToTheCorrectTypeForThisColumn(filter.value2))); // max value comes through in the value2 property
                        break;
                    case "greater than":
                    case "greaterthan":
                        var greaterThanSqlParameterToken = tokenGenerator();
                        filterClauses.Add("item.[" + column + "] > " + greaterThanSqlParameterToken);
                        sqlParameters.Add(new SqlParameter(greaterThanSqlParameterToken, stringParserToTheCorrectTypeForThisColumn(filter.value)));
                        break;
                    case "lessthan":
                    case "less than":
                        var lessThanSqlParameterToken = tokenGenerator();
                        filterClauses.Add("item.[" + column + "] < " + lessThanSqlParameterToken);
                        sqlParameters.Add(new SqlParameter(lessThanSqlParameterToken, stringParserToTheCorrectTypeForThisColumn(filter.value)));
                        break;
                    case "equal to":
                    case "equalto":
                        FormatEqualStatement($"item.[{column}]", "=", filter, filterClauses, sqlParameters, tokenGenerator, stringParserToTheCorrectTypeForThisColumn);
                        break;
                    case "not equal to":
                    case "notequalto":
                        FormatEqualStatement($"item.[{column}]", "<>", filter, filterClauses, sqlParameters, tokenGenerator, stringParserToTheCorrectTypeForThisColumn);
                        break;
                }
            }

            // Clauses are joined with AND, e.g. a like filter on A and a greater-than filter on B
            // give "item.[A] like @filterv0 AND item.[B] > @filterv1".
            _filterClausesCache = new AndFilterClauses(string.Join(" AND ", filterClauses), sqlParameters.ToArray());
            return _filterClausesCache;
        }

        /// <summary>
        /// Appends an = or &lt;&gt; clause, or an IN / NOT IN list when the value holds a
        /// semicolon, adding the matching parameters to the shared lists.
        /// </summary>
        private void FormatEqualStatement(string condition, string op, Filter filter,
            List<string> filtersList,
            List<SqlParameter> sqlParameterList,
            Func<string> tokenGenerator,
            Func<string, object> stringParserToTheCorrectTypeForThisColumn)
        {
            // Only a semicolon triggers list handling; a value with commas but no semicolon is
            // compared as one string.
            if (filter.value.Contains(";"))
            {
                switch (op)
                {
                    case "=":
                        op = "in (";
                        break;
                    case "<>":
                        op = "not in (";
                        break;
                }

                // Semicolons become commas, single quotes are removed and the text is split on
                // commas, so "'x';'y'" yields x and y, each given its own token and parameter.
                var parsedValues = filter.value
                                    .Replace(";", ",")
                                    .Replace("'", "")
                                    .Split(',')
                                    .Select(x =>
                                        {
                                            var token = tokenGenerator();
                                            sqlParameterList.Add(new SqlParameter(token, stringParserToTheCorrectTypeForThisColumn(x)));
                                            return token;
                                        }
                                    );

                // Select is lazy, so tokens and parameters are produced here during the join;
                // "'x';'y'" on column C gives "item.[C] in ( @filterv0,@filterv1)".
                var inClause = string.Join(",", parsedValues);
                filtersList.Add(condition + " " + op + " " + inClause + ")");
            }
            else
            {
                // A single value gets one token, giving e.g. "item.[C] = @filterv3".
                var sqlParameterToken = tokenGenerator();
                sqlParameterList.Add(new SqlParameter(sqlParameterToken, stringParserToTheCorrectTypeForThisColumn(filter.value)));
                filtersList.Add(condition + " " + op + " " + sqlParameterToken);
            }
        }

        public string name { get; set; }
        /// <summary>
        /// Source name and item name joined by an underscore, e.g. "Sales" and "Orders" give
        /// "Sales_Orders"; also used in validation messages.
        /// </summary>
        [JsonIgnore]
        public string tableName => sourceName + "_" + name;

        public int position { get; set; }
        public int sourceID { get; set; }
        public string sourceName { get; set; }
        public string origin { get; set; }
        public List<Filter> filters { get; set; } = new List<Filter>();
        public bool isLocked { get; set; }
        /// <summary>
        /// A fresh Guid is made for each object and is not serialised, so a deserialised copy gets
        /// a different one.
        /// </summary>
        [JsonIgnore]
        public Guid InstanceID { get; } = Guid.NewGuid();
        [JsonIgnore]
        public Maybe<SubSelectStatement> SubSelect { get; set; } = Maybe.None;

        [JsonIgnore]
        public Maybe<MaterialisationResult> MaterialisationResult { get; set; } = Maybe.None;

        public List<Mapping> mappings { get; set; } = new List<Mapping>();
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public List<Conversion> ConversionModels { get; internal set; } = new List<Conversion>();

        public List<TransformedColumn> transformedColumns { get; set; } = new List<TransformedColumn>();
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public Maybe<OutOfRangeDateFieldFilter> OutOfRangeDateFieldFilter { get; internal set; } = Maybe.None; 

        /// <summary>
        /// Collects every problem rather than stopping at the first, and joins the messages with
        /// newlines into one failure; no messages means success.
        /// </summary>
        public Result Validate()
        {
            var errors = 
                (asBudgetItem ? ValidateBudgetItem() : ValidateNonBudgetItem())
                .ToList();

            // At most one date-field mapping is allowed, matching the SingleOrDefault lookup in
            // DateFieldMapping.
            var numberOfDateFields = mappings.Count(m => m.Type == "DateField");
            if (numberOfDateFields > 1)
                errors.Add($"{GetDataItemDetails()} has {numberOfDateFields} date field mappings. The maximum is one.");

            return errors.Any() 
                        ? Result.Failure(string.Join(Environment.NewLine, errors))
                        : Result.Success();
        }

        /// <summary>
        /// Returns the first transformed column with the given id, or null when none matches; the
        /// switch passes the value through unchanged.
        /// </summary>
        public TransformedColumn LookupTransformedColumn(int columnId) => transformedColumns.FirstOrDefault(x => x.id == columnId) switch
        {
            null => null,
            var x => x
        };

        /// <summary>
        /// True when any mapping points at this column id and is flagged as a transformed column; a
        /// plain column with the same id does not count.
        /// </summary>
        public bool TransformContainsMapping(int transformId)
        {
            var transformedColumnMappings = mappings.Where(x => x.Column == transformId && x.IsTransformedColumn);
            return transformedColumnMappings.Any();
        }

        public string GetDataItemDetails() => $"Data Item '{tableName}' (ID: {id})";

        /// <summary>
        /// Gets error messages caused by a budget data item having an invalid configuration
        /// </summary>
        /// <returns>List of error messages.</returns>
        private IEnumerable<string> ValidateBudgetItem()
        {
            // A working-days split requires calendar details, and any other split type forbids
            // them.
            var errors = 
                budgetSplitType == Dorlavex.Constants.BudgetSplitType.WorkingDays
                ? ValidateWorkingDaysBudgetItem()
                : ValidateNonWorkingDaysBudgetItem();

            foreach(var error in errors)
            {
                yield return error;
            }
        }

        /// <summary>
        /// Both the calendar id and the calendar name are required; each missing one yields its own
        /// message.
        /// </summary>
        private IEnumerable<string> ValidateWorkingDaysBudgetItem() 
        {
            if (!workingDayCalendarID.HasValue)
                yield return GetDataItemDetails() + " is split by working days but does not have a working day calendar id.";

            if (workingDayCalendarName == null)
                yield return GetDataItemDetails() + " is split by working days but does not have a working day calendar name.";
        }

        /// <summary>
        /// Either calendar value being present is reported, each with the stray value included in
        /// the message.
        /// </summary>
        private IEnumerable<string> ValidateNonWorkingDaysBudgetItem() 
        {
            if (workingDayCalendarID.HasValue)
                yield return $"{GetDataItemDetails()} is not split by working days but has the working day calendar id '{workingDayCalendarID}'.";

            if (workingDayCalendarName != null)
                yield return GetDataItemDetails() + " is not split by working days but has the working day calendar name '" + workingDayCalendarName + "'.";
        }

        /// <summary>
        /// A non-budget item must have split type None and no calendar id or name; each violation
        /// yields a separate message.
        /// </summary>
        private IEnumerable<string> ValidateNonBudgetItem()
        {
            if (budgetSplitType != Dorlavex.Constants.BudgetSplitType.None)
                yield return $"{GetDataItemDetails()} is not a budget but has a budget split type of '{budgetSplitType}'.";

            if (workingDayCalendarID.HasValue)
                yield return $"{GetDataItemDetails()} is not a budget but has the working day calendar id '{workingDayCalendarID}'.";

            if (workingDayCalendarName != null)
                yield return GetDataItemDetails() + " is not a budget but has the working day calendar name '" + workingDayCalendarName + "'.";
        }
    }
}
