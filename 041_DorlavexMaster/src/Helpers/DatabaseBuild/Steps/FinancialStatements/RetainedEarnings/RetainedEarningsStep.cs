/*
 * Produces the retained earnings records for a financial statement build and makes sure the
 * account entities they need exist in dbo.[Entity_1]. When mapping is enabled and a retained
 * earnings configuration is present, UpsertEntities inserts any missing mapped account codes. Each
 * mapping then becomes a record, and each branch entity left unmapped gets a default record.
 * Otherwise one account entity is found or inserted and returned as the single record; it is named
 * by the RetainedEarningsCode option or "Retained Earnings". ParameterTransformer supplies the
 * numbered SQL parameters for the IN lists and for the bulk insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FS.Models;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;
using Dorlavex.Master.Models.Project;
using Shared;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps.FinancialStatements.RetainedEarnings
{
    internal static class RetainedEarningsStep
    {
        internal static RetainedEarningsBranchEntityRecords InsertRetainedEarningsEntities(
            Project project,
            int equityID,
            IWrappedDBConnection buildDbConnection,
            bool retainedEarningsMappingIsEnabled,
            Maybe<IRetainedEarnings> maybeRetainedEarnings,
            IBuildLogger logs
        )
        {
            // Requires exactly one dimension named Account, with one Category property. That
            // property's BuildID picks the Cat_ column in which new entities get 'Equity'.
            var categoryPosition = project.Dimensions.SingleOrDefault(x => x.Name == "Account").Properties.SingleOrDefault(x => x.Name == "Category").BuildID;

            // This only logs; execution then falls to the else branch and uses the single named
            // entity.
            if (retainedEarningsMappingIsEnabled && maybeRetainedEarnings.HasNoValue) //if retrained earnings is null then it will no longer be guaranteed to be a non null part of the normal pipeline
            {
                logs.Log(new LogEntry("ERROR", "Stream", $"RetainedEarningsMappingIsEnabled but RetainedEarning is null"), true);
            }

            var records = new RetainedEarningsBranchEntityRecords();
            if (retainedEarningsMappingIsEnabled && maybeRetainedEarnings.HasValue)
            {
                var retainedEarnings = maybeRetainedEarnings.Value;

                var (branchID, allEntitiesForDimensionTable, allEntitiesForDimension, unmappedEntities) = UpsertEntities(equityID, buildDbConnection, retainedEarnings,
                    categoryPosition);

                var accountCodeMappings = retainedEarnings.AccountCodeToMappings();

                var allReTables = allEntitiesForDimensionTable.AsEnumerable();
                // Each Entity_1 row for a mapped account code yields one record per mapping listed
                // under its LinkField. Each record loads its entity again through
                // RetainedEarningsEntity.Create.
                allReTables.ForEach(re =>
                {
                    var retainedEarningsID = re.Field<int>("ID");
                    var entityLinkField = re.Field<string>("LinkField");
                    accountCodeMappings[entityLinkField].ForEach((rem) =>
                    {
                        // Single quotes are doubled for the DataTable.Select filter, so the entity
                        // O'Brien is matched as 'O''Brien'. With no dimension table, or no match,
                        // the branch entity ID stays null.
                        var branchRow = allEntitiesForDimension.HasValue
                            ? allEntitiesForDimension.Value.Select($"LinkField = '{rem.Entity?.Replace("'", "''")}'").FirstOrDefault()
                            : null;
                        records.Add(new RetainedEarningsBranchEntityRecord(
                            branchID,
                            branchRow?.Field<int>("branchID"),
                            RetainedEarningsEntity.Create(buildDbConnection, retainedEarningsID),
                            false));
                    });
                });

                // UpsertEntities added the default account code to the insert list whenever
                // entities were unmapped, so its row is looked up here by trimmed LinkField.
                if (unmappedEntities.Count > 0)
                {
                    var defaultRetainedEarningsId = buildDbConnection.IntegerOrZero(@"SELECT [ID]
FROM dbo.[Entity_1]
WHERE ltrim(rtrim([LinkField])) = @defaultAccountCode",
                        new SqlParameter("@defaultAccountCode", retainedEarnings.DefaultMapping().AccountCode)
                    );

                    unmappedEntities.ForEach(unmappedEntity =>
                    {
                        // unmappedEntities is non-empty only when the dimension table was loaded,
                        // so Value is present here; Single requires exactly one row per LinkField.
                        var unmappedEntityRow = allEntitiesForDimension.Value.Select($"LinkField = '{unmappedEntity?.Replace("'", "''")}'").Single();
                        // Without a resolved branch, no default records are added.
                        if (branchID.HasValue)
                        {
                            records.AddDefault(new RetainedEarningsBranchEntityRecord(
                                branchID.Value,
                                unmappedEntityRow.Field<int>("branchID"),
                                RetainedEarningsEntity.Create(buildDbConnection,
                                    defaultRetainedEarningsId),
                                true));
                        }
                    });
                }

                return records;
            }
            else
            {
                var retainedEarningsDimensionName = "Retained Earnings";
                // A blank or whitespace option value keeps the name "Retained Earnings".
                var retainedEarningsProjectOption = project.Options.FirstOrDefault(x => x.Key == "RetainedEarningsCode");
                if (!string.IsNullOrWhiteSpace(retainedEarningsProjectOption.Value))
                {
                    retainedEarningsDimensionName = retainedEarningsProjectOption.Value;
                }

                var retainedEarningsID = buildDbConnection.IntegerOrZero(
                    "select top 1 [ID] from dbo.[Entity_1] where ltrim(rtrim([LinkField])) = @retainedEarningsCode "
                    , new SqlParameter("@retainedEarningsCode", retainedEarningsDimensionName));

                // Zero means no trimmed LinkField matched. The entity is then inserted with its
                // category set to 'Equity' and Grp_2 set to equityID, and its new identity is read
                // back.
                if (retainedEarningsID == 0)
                {
                    retainedEarningsID = buildDbConnection.Integer($@"insert into dbo.[Entity_1] (
    [LinkField],
    [Cat_{categoryPosition}],
    [Grp_2])
    Values (
        @retainedEarningsCode,
        'Equity',
        {equityID}
        );
    select convert(int, @@identity);", new SqlParameter("@retainedEarningsCode", retainedEarningsDimensionName));
                }

                // The single record has no branch and no branch entity ID, and it is not marked as
                // default.
                return new RetainedEarningsBranchEntityRecords(new List<RetainedEarningsBranchEntityRecord>
                {
                    new RetainedEarningsBranchEntityRecord(Maybe<int>.None, null,
                        RetainedEarningsEntity.Create(buildDbConnection, retainedEarningsID), false)
                });
            }
        }

        private static Maybe<int> ResolveEntityNameToBranchID(IWrappedDBConnection buildDbConnection, string dimension)
        {
            // LIKE treats % and _ in the dimension name as wildcards, and a missing branch comes
            // back as None.
            var branchDimensionID = buildDbConnection.IntegerOrDefault(@"SELECT [ID]
  FROM dbo.Branch AS b
  WHERE b.Name LIKE @dimension;", (TimeSpan?)null, new SqlParameter("@dimension", dimension));
            if (!branchDimensionID.HasValue)
            {
                return Maybe<int>.None;
            }

            return Maybe<int>.From(branchDimensionID.Value);
        }

        private static IReadOnlyCollection<string> ResolveUnmappedEntities(IEnumerable<string> mappedEntities, Maybe<DataTable> allEntitiesForDimension)
        {
            if (allEntitiesForDimension.HasNoValue)
            {
                return Enumerable.Empty<string>().ToList();
            }

            // Rows whose LinkField is ### are skipped, and Except returns the remaining distinct
            // link fields that are not in the mapped list. For example, dimension links {A, B,
            // ###, C} with mapped {A} give {B, C}.
            return allEntitiesForDimension.Value
                .AsEnumerable()
                .Where(r => r.Field<string>("LinkField") != "###")
                .Select(r => r.Field<string>("LinkField"))
                .Except(mappedEntities)
                .ToList();
        }

        /// <summary>
        /// Uses the distinct mapped account codes, or every account code when none are mapped.
        /// Returns the resolved branch, the Entity_1 rows for those codes after any missing ones
        /// are inserted, the branch dimension table if there is one, and that table's unmapped link
        /// fields.
        /// </summary>
        private static (Maybe<int> blankBranchEntityId, DataTable allEntitiesForDimensionTable, Maybe<DataTable> allEntitiesForDimension, IReadOnlyCollection<string> unmappedEntities) UpsertEntities(
            int equityID, 
            IWrappedDBConnection buildDbConnection, 
            IRetainedEarnings retainedEarnings,
            int categoryPropertyIndex)
        {
            //mappings has an option for default entry if there are no mappings
            IList<string> distinctMappingAccountCodes = retainedEarnings.MappedAccountCodes.Distinct().Any()
                ? retainedEarnings.MappedAccountCodes.Distinct().ToList()
                : retainedEarnings.AccountCodes;

            var branchID = Maybe<int>.None;
            Maybe<DataTable> allEntitiesForDimension = null;
            // A null Dimension leaves branchID as None and loads no dimension table, which makes
            // the unmapped list empty.
            if (retainedEarnings.Dimension != null)//as in dimension can be null, dont remove this check
            {
                branchID = ResolveEntityNameToBranchID(buildDbConnection, retainedEarnings.Dimension);
                // Value requires the branch name to have resolved. The ID goes into the table name
                // Entity_{n} by interpolation, because a table name cannot be a SQL parameter.
                allEntitiesForDimension = buildDbConnection.DataTable($@"SELECT [ID] branchID, [LinkField]
    FROM [dbo].[Entity_{branchID.Value}]");
            }

            var unmappedEntities = ResolveUnmappedEntities(retainedEarnings.MappedEntities, allEntitiesForDimension);

            var (accountCodeVariables, accountCodeParameters) = ParameterTransformer(distinctMappingAccountCodes);

            //first query to get all entity ids
            var targetEntityId = buildDbConnection.DataTable($@"SELECT [ID], [LinkField]
FROM dbo.[Entity_1]
WHERE ltrim(rtrim([LinkField]))
IN ({string.Join(",", accountCodeVariables)})",
                accountCodeParameters
            );

            var existingAccountCodeMappings = targetEntityId.AsEnumerable()
                .Select(row => row.Field<string>("LinkField"));

            // Codes with no Entity_1 row become the list to insert.
            var missingAccountCodeMappings = distinctMappingAccountCodes.Except(existingAccountCodeMappings).ToList();

            if (unmappedEntities.Any())
            {
                missingAccountCodeMappings.Add(retainedEarnings.DefaultMapping().AccountCode);
            }

            // With missing codes [X, Y] and equityID 5, the rows become (@Parameter1, 'Equity',
            // 5),(@Parameter2, 'Equity', 5).
            var (insertRetainedEarningsEntityVariablees, insertRetainedEarningsEntityParameters) = ParameterTransformer(missingAccountCodeMappings,
                startingIndex: 1,
                transformer: variable => $"({variable}, 'Equity', {equityID})");
            
            // Skipping an empty list avoids an INSERT with no VALUES rows.
            if (missingAccountCodeMappings.Count > 0)
            {
                //Do the next query to bulk insert mising entities
                buildDbConnection.DataTable($@"insert into dbo.[Entity_1]
    ([LinkField],
    [Cat_{categoryPropertyIndex}],
    [Grp_2])
    Values
       {string.Join(",", insertRetainedEarningsEntityVariablees)}", insertRetainedEarningsEntityParameters);
            }

            //second query to get all new entity IDs

            (accountCodeVariables, accountCodeParameters) = ParameterTransformer(distinctMappingAccountCodes, startingIndex: 2);

            // The query runs again after the insert, so the returned table includes the IDs of
            // newly added entities.
            var allEntityids = buildDbConnection.DataTable($@"SELECT [ID], [LinkField]
FROM dbo.[Entity_1]
WHERE ltrim(rtrim([LinkField]))
IN ({string.Join(",", accountCodeVariables)})",
                accountCodeParameters
            );

            //allEntityids is all the entities we've mapped out    
            return (branchID, allEntityids, allEntitiesForDimension, unmappedEntities);
        }

        internal static (IList<string> parameters, DbParameter[] queryParameters) ParameterTransformer(IList<string> input, int startingIndex = 0, Func<string, string> transformer = null)
        {
            var variables = new List<string>();
            var parameters = new List<DbParameter>();
            for (int i = 0; i < input.Count; i++)
            {
                var parameterNumber = startingIndex + i;
                var parameterName = $"@Parameter{parameterNumber}";
                var parameter = new SqlParameter(parameterName, input[i]);
                variables.Add(transformer == null ? parameterName : transformer(parameterName));
                parameters.Add(parameter);
            }

            return (variables, parameters.ToArray());
        }
    }
}
