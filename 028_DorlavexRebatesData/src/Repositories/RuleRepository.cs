/*
 * Loads and saves rebate rules through the shared ISqlUnitOfWork session. Every public read and
 * write runs inside InvokeInSessionAsync. Each read passes a WHERE fragment to QueryRulesAsync,
 * which appends it to SELECT_CLAUSE, lets Dapper fill a flat RuleRow per result row and turns each
 * row into a Rule with ToRule. Inserts and updates first look up the project's database id,
 * because dimension and measure names are stored as RBTMapping ids per database, obtained from
 * IMappingRepository. The three parameter builders are shared by insert and update.
 * ToCalculationTypeId on the write side and the CalculationTypeID branch of ToRule on the read
 * side must be kept in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Data.Repositories
{
    /// <summary>
    /// A rule is stored in three rows: its header in RBTMasterHeader (the rule's own fields), one
    /// RBTMasterDetail (validity dates and payment categorization) and, unless it is a child, one
    /// RBTBracketHeader (calculation settings). Dimensions and measures are stored as RBTMapping ids.
    /// RBTBracketHeader.CalculationTypeID holds 0 for an absolute rule and the previous-period basis
    /// for a growth rule.
    /// </summary>
    internal class RuleRepository : IRuleRepository
    {
        /// <summary>
        /// The detail row is joined with INNER JOIN, so a header with no RBTMasterDetail row is
        /// never returned. The bracket header and mapping joins are LEFT JOINs, so child rules and
        /// rules with blank dimensions still appear with nulls in those columns. The aliases must
        /// match RuleRow property names, since Dapper maps by name. Callers' WHERE fragments may
        /// use the mh, md and bh aliases.
        /// </summary>
        private const string SELECT_CLAUSE = @"SELECT
                mh.ID,
                mh.Code,
                mh.Description,
                mh.Type,
                basedOn.MappedToName            AS BasedOnDimension,
                mh.BasedOnLinkField,
                mh.DateLastPosted,
                mh.Active,
                mh.TransactionStartMonth,
                mh.TransactionEndMonth,
                mh.AlternateBracketMasterHeaderID,
                mh.Created,
                mh.CreatedBy,
                mh.LastModified,
                mh.LastModifiedBy,
                mh.PaymentFrequency,
                mh.SetupID,
                mh.IsNew,
                md.ID                           AS MasterDetailID,
                md.DateFrom,
                md.DateTo,
                payTo.MappedToName              AS CategorizationDimension,
                md.BasedOnLinkField             AS CategorizationCode,
                bh.MasterDetailID               AS BracketHeaderMasterDetailID,
                bh.CalculationMethodID,
                bh.BracketPeriodID,
                bh.CumulativePeriodStart,
                measure.MappedToName            AS BasedOnMeasure,
                bh.Retrospective,
                bh.ProRata,
                bh.ReferencePeriodStartMonth,
                bh.ReferencePeriodEndMonth,
                bh.CalculationTypeID,
                bh.SeasonalCalendarID,
                bh.RetrospectiveType,
                bh.RetrospectiveThreshold
            FROM RBTMasterHeader mh
            INNER JOIN RBTMasterDetail md       ON md.MasterHeaderID = mh.ID
            LEFT JOIN RBTBracketHeader bh       ON bh.MasterDetailID = md.ID
            LEFT JOIN RBTMapping basedOn        ON basedOn.ID = mh.CalculationBasedOnID
            LEFT JOIN RBTMapping payTo          ON payTo.ID = md.BasedOnID
            LEFT JOIN RBTMapping measure        ON measure.ID = bh.BracketBasisID";

        private const string BRACKET_HEADER_VALUES = @"
                    CalculationMethodID = @CalculationMethodID,
                    BracketPeriodID = @BracketPeriodID,
                    CumulativePeriodStart = @CumulativePeriodStart,
                    BracketBasisID = @BracketBasisID,
                    Retrospective = @Retrospective,
                    ProRata = @ProRata,
                    YearlyBracketPeriodStart = @YearlyBracketPeriodStart,
                    ReferencePeriodStartMonth = @ReferencePeriodStartMonth,
                    ReferencePeriodEndMonth = @ReferencePeriodEndMonth,
                    CalculationTypeID = @CalculationTypeID,
                    SeasonalCalendarID = @SeasonalCalendarID,
                    RetrospectiveType = @RetrospectiveType,
                    RetrospectiveThreshold = @RetrospectiveThreshold";

        /// <summary>
        /// Turns dimension and measure names into RBTMapping ids and creates missing ones. The unit
        /// of work below supplies the connection and transaction that every query here uses.
        /// </summary>
        private readonly IMappingRepository _mappingRepository;
        private readonly ISqlUnitOfWork _unitOfWork;

        public RuleRepository(ISqlUnitOfWork unitOfWork, IMappingRepository mappingRepository)
        {
            _unitOfWork = unitOfWork;
            _mappingRepository = mappingRepository;
        }

        /// <summary>
        /// Removes the rule's own rows; brackets, restrictions, groups, comments and calculation
        /// rows are removed by their repositories first.
        /// </summary>
        public async Task DeleteAsync(int ruleId)
        {
            // The three deletes run in one batch in child-to-parent order. The bracket header is
            // found by joining through the rule's detail rows, so it must be deleted while those
            // rows still exist. Deleting the detail rows first would leave the bracket header
            // unmatched and in place.
            await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.ExecuteAsync(
                @"DELETE bh FROM RBTBracketHeader bh
                    INNER JOIN RBTMasterDetail md ON md.ID = bh.MasterDetailID
                    WHERE md.MasterHeaderID = @ruleId
                DELETE FROM RBTMasterDetail WHERE MasterHeaderID = @ruleId
                DELETE FROM RBTMasterHeader WHERE ID = @ruleId",
                new { ruleId }));
        }

        /// <summary>
        /// Returns null for an unknown rule id.
        /// </summary>
        public async Task<Rule> GetByIdAsync(int ruleId)
        {
            // FirstOrDefault gives null when the query returns no row.
            return (await QueryRulesAsync("WHERE mh.ID = @ruleId", new { ruleId })).FirstOrDefault();
        }

        public async Task<IEnumerable<Rule>> GetByIdsAsync(IEnumerable<int> ruleIds)
        {
            // Dapper expands the enumerable in "IN @ruleIds" into one parameter per id.
            return await QueryRulesAsync("WHERE mh.ID IN @ruleIds", new { ruleIds });
        }

        /// <summary>
        /// The children of a rule name it as their alternate bracket (parent) rule.
        /// </summary>
        public async Task<IEnumerable<Rule>> GetByParentRuleIdAsync(int parentRuleId)
        {
            // Rules whose AlternateBracketMasterHeaderID is NULL never match this clause.
            return await QueryRulesAsync("WHERE mh.AlternateBracketMasterHeaderID = @parentRuleId", new { parentRuleId });
        }

        public async Task<IEnumerable<Rule>> GetByProjectIdAsync(int projectId)
        {
            // SetupID is the column that holds the rule's project id.
            return await QueryRulesAsync("WHERE mh.SetupID = @projectId", new { projectId });
        }

        public async Task<IEnumerable<Rule>> GetByProjectIdsAsync(IEnumerable<int> projectIds)
        {
            return await QueryRulesAsync("WHERE mh.SetupID IN @projectIds", new { projectIds });
        }

        /// <summary>
        /// Unknown rule ids are absent from the result.
        /// </summary>
        public async Task<IDictionary<int, int>> GetProjectIdsForRuleIds(IEnumerable<int> ruleIds)
        {
            // The SQL aliases RuleId and ProjectId match the RuleProject properties that Dapper
            // fills.
            var rows = await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.QueryAsync<RuleProject>(
                @"SELECT ID AS RuleId, SetupID AS ProjectId FROM RBTMasterHeader WHERE ID IN @ruleIds",
                new { ruleIds }));

            // Keyed by rule id. For example, ids [5, 9] where only rule 5 exists in project 2 give
            // {5: 2}.
            return rows.ToDictionary(r => r.RuleId, r => r.ProjectId);
        }

        public async Task<IEnumerable<RuleBasicPropertiesForValidation>> GetRuleBasicPropertiesForValidation()
        {
            // No WHERE clause, so rules from every project are read.
            var rows = await _unitOfWork.InvokeInSessionAsync(() => _unitOfWork.QueryAsync<RuleBasicRow>(
                @"SELECT ID, Code, Type, SetupID FROM RBTMasterHeader"));

            // Code is exposed as Name, and the stored int Type is cast to RebateType. ToList
            // builds the list once here.
            return rows.Select(r => new RuleBasicPropertiesForValidation
            {
                Id = r.ID,
                Name = r.Code,
                Type = (RebateType)r.Type,
                ProjectId = r.SetupID
            }).ToList();
        }

        /// <summary>
        /// Inserts the header, its detail row and, for a non-child rule, its bracket header, and
        /// returns the new rule id. The rule's MasterDetailID is set to the new detail row.
        /// </summary>
        public async Task<int> InsertAsync(Rule rule)
        {
            // Steps must run in this order. The database id is needed for the mapping ids. The
            // header insert yields the rule id that the detail row needs. The detail insert yields
            // the id that the bracket header needs. Mapping lookups can insert RBTMapping rows in
            // the same session.
            return await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                var databaseId = await GetDatabaseIdAsync(rule.ProjectId);
                var headerParameters = await CreateHeaderParametersAsync(rule, databaseId);

                // SELECT SCOPE_IDENTITY() in the same batch returns the identity generated by this
                // header insert, which becomes the new rule id. rule.Id itself is not changed, so
                // callers must use the returned value.
                var ruleId = await _unitOfWork.ExecuteScalarAsync<int>(
                    @"INSERT INTO RBTMasterHeader
                        (Code, Description, Type, CalculationBasedOnID, BasedOnLinkField, DateLastPosted, Active,
                         TransactionStartMonth, TransactionEndMonth, AlternateBracketMasterHeaderID, Created, CreatedBy,
                         LastModified, LastModifiedBy, PaymentFrequency, SetupID, IsNew)
                    VALUES
                        (@Code, @Description, @Type, @CalculationBasedOnID, @BasedOnLinkField, @DateLastPosted, @Active,
                         @TransactionStartMonth, @TransactionEndMonth, @AlternateBracketMasterHeaderID, @Created, @CreatedBy,
                         @LastModified, @LastModifiedBy, @PaymentFrequency, @SetupID, @IsNew)
                    SELECT SCOPE_IDENTITY();",
                    headerParameters);

                // The new id is passed explicitly because rule.Id does not yet hold it.
                var detailParameters = await CreateDetailParametersAsync(rule, ruleId, databaseId);
                var masterDetailId = await _unitOfWork.ExecuteScalarAsync<int>(
                    @"INSERT INTO RBTMasterDetail (MasterHeaderID, BasedOnID, BasedOnLinkField, DateFrom, DateTo)
                    VALUES (@MasterHeaderID, @BasedOnID, @BasedOnLinkField, @DateFrom, @DateTo)
                    SELECT SCOPE_IDENTITY();",
                    detailParameters);
                // After the insert, the caller's Rule object carries the id of its new detail row.
                rule.MasterDetailID = masterDetailId;

                // A child gets no bracket header. ToRule later reads the missing bracket header as
                // "no calculation settings".
                if (rule.Type != RebateType.Child)
                {
                    // The parameter object is awaited before the insert runs, so any RBTMapping
                    // row for the measure exists before it is referenced.
                    await _unitOfWork.ExecuteAsync(
                        @"INSERT INTO RBTBracketHeader
                            (MasterDetailID, CalculationMethodID, BracketPeriodID, CumulativePeriodStart, BracketBasisID,
                             Retrospective, ProRata, YearlyBracketPeriodStart, ReferencePeriodStartMonth, ReferencePeriodEndMonth,
                             CalculationTypeID, SeasonalCalendarID, RetrospectiveType, RetrospectiveThreshold)
                        VALUES
                            (@MasterDetailID, @CalculationMethodID, @BracketPeriodID, @CumulativePeriodStart, @BracketBasisID,
                             @Retrospective, @ProRata, @YearlyBracketPeriodStart, @ReferencePeriodStartMonth, @ReferencePeriodEndMonth,
                             @CalculationTypeID, @SeasonalCalendarID, @RetrospectiveType, @RetrospectiveThreshold)",
                        await CreateBracketHeaderParametersAsync(rule, masterDetailId, databaseId));
                }

                return ruleId;
            });
        }

        /// <summary>
        /// Saves every field of the rule. A child rule keeps no bracket header, so any it had is
        /// removed together with its brackets.
        /// </summary>
        public async Task UpdateAsync(Rule rule)
        {
            // Header and detail are updated first, then the bracket header is removed or upserted.
            // Changing a rule's type between child and non-child therefore adds or drops its
            // bracket header in the same session.
            await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                var databaseId = await GetDatabaseIdAsync(rule.ProjectId);
                // Every header column is written from the Rule, including Created and CreatedBy.
                // The rule passed in must therefore still carry those values, or they are
                // overwritten with whatever it holds.
                var headerParameters = await CreateHeaderParametersAsync(rule, databaseId);

                await _unitOfWork.ExecuteAsync(
                    @"UPDATE RBTMasterHeader SET
                        Code = @Code,
                        Description = @Description,
                        Type = @Type,
                        CalculationBasedOnID = @CalculationBasedOnID,
                        BasedOnLinkField = @BasedOnLinkField,
                        DateLastPosted = @DateLastPosted,
                        Active = @Active,
                        TransactionStartMonth = @TransactionStartMonth,
                        TransactionEndMonth = @TransactionEndMonth,
                        AlternateBracketMasterHeaderID = @AlternateBracketMasterHeaderID,
                        Created = @Created,
                        CreatedBy = @CreatedBy,
                        LastModified = @LastModified,
                        LastModifiedBy = @LastModifiedBy,
                        PaymentFrequency = @PaymentFrequency,
                        SetupID = @SetupID,
                        IsNew = @IsNew
                    WHERE ID = @ID",
                    headerParameters);

                // Matches on MasterHeaderID, so every detail row of the rule receives these
                // values.
                var detailParameters = await CreateDetailParametersAsync(rule, rule.Id, databaseId);
                await _unitOfWork.ExecuteAsync(
                    @"UPDATE RBTMasterDetail SET
                        BasedOnID = @BasedOnID,
                        BasedOnLinkField = @BasedOnLinkField,
                        DateFrom = @DateFrom,
                        DateTo = @DateTo
                    WHERE MasterHeaderID = @MasterHeaderID",
                    detailParameters);

                // The detail id is read from the table rather than taken from rule.MasterDetailID.
                var masterDetailId = await _unitOfWork.ExecuteScalarAsync<int>(
                    @"SELECT TOP 1 ID FROM RBTMasterDetail WHERE MasterHeaderID = @ruleId", new { ruleId = rule.Id });

                if (rule.Type == RebateType.Child)
                {
                    // Bracket detail rows go first, then the bracket header itself. Turning a rule
                    // into a child discards its brackets.
                    await _unitOfWork.ExecuteAsync(
                        @"DELETE FROM RBTBracketDetail WHERE MasterDetailID = @masterDetailId
                        DELETE FROM RBTBracketHeader WHERE MasterDetailID = @masterDetailId",
                        new { masterDetailId });
                    return;
                }

                // An upsert keyed on the detail id. A rule that already has a bracket header is
                // updated in place. One that lacks it, for example a former child, gets a new row.
                // The interpolated text is the constant SET list; all values stay bound
                // parameters.
                await _unitOfWork.ExecuteAsync(
                    $@"IF EXISTS (SELECT 1 FROM RBTBracketHeader WHERE MasterDetailID = @MasterDetailID)
                        UPDATE RBTBracketHeader SET {BRACKET_HEADER_VALUES}
                        WHERE MasterDetailID = @MasterDetailID
                    ELSE
                        INSERT INTO RBTBracketHeader
                            (MasterDetailID, CalculationMethodID, BracketPeriodID, CumulativePeriodStart, BracketBasisID,
                             Retrospective, ProRata, YearlyBracketPeriodStart, ReferencePeriodStartMonth, ReferencePeriodEndMonth,
                             CalculationTypeID, SeasonalCalendarID, RetrospectiveType, RetrospectiveThreshold)
                        VALUES
                            (@MasterDetailID, @CalculationMethodID, @BracketPeriodID, @CumulativePeriodStart, @BracketBasisID,
                             @Retrospective, @ProRata, @YearlyBracketPeriodStart, @ReferencePeriodStartMonth, @ReferencePeriodEndMonth,
                             @CalculationTypeID, @SeasonalCalendarID, @RetrospectiveType, @RetrospectiveThreshold)",
                    await CreateBracketHeaderParametersAsync(rule, masterDetailId, databaseId));
            });
        }

        /// <summary>
        /// The WHERE fragment is pasted into the SQL text, so callers pass fixed fragments and put
        /// the values in parameters. ToList maps each row once, instead of again on every
        /// enumeration.
        /// </summary>
        private async Task<IEnumerable<Rule>> QueryRulesAsync(string whereClause, object parameters)
        {
            var rows = await _unitOfWork.InvokeInSessionAsync(() =>
                _unitOfWork.QueryAsync<RuleRow>($"{SELECT_CLAUSE} {whereClause}", parameters));

            return rows.Select(ToRule).ToList();
        }

        /// <summary>
        /// Has no session wrapper of its own. It is called only inside the sessions opened by
        /// InsertAsync and UpdateAsync.
        /// </summary>
        private async Task<int> GetDatabaseIdAsync(int projectId)
        {
            return await _unitOfWork.ExecuteScalarAsync<int>(
                @"SELECT DatabaseId FROM RBTSetup WHERE ID = @projectId", new { projectId });
        }

        /// <summary>
        /// A blank name stores no mapping.
        /// </summary>
        private async Task<Guid?> GetMappingIdAsync(int databaseId, string name, MappingType type)
        {
            // Null, empty or whitespace names become a NULL id. The LEFT JOIN in SELECT_CLAUSE
            // then reads the name back as null. Any other name is looked up, or created if new.
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            return await _mappingRepository.GetOrCreateMappingId(databaseId, name, type);
        }

        /// <summary>
        /// The property names are the SQL parameter names, so domain names are renamed to columns
        /// here (Name to Code, ParentId to AlternateBracketMasterHeaderID, ProjectId to SetupID).
        /// The based-on dimension is mapped as a Branch mapping.
        /// </summary>
        private async Task<object> CreateHeaderParametersAsync(Rule rule, int databaseId)
        {
            return new
            {
                ID = rule.Id,
                Code = rule.Name,
                rule.Description,
                Type = (int)rule.Type,
                CalculationBasedOnID = await GetMappingIdAsync(databaseId, rule.BasedOnDimension, MappingType.Branch),
                BasedOnLinkField = rule.BasedOnCode,
                DateLastPosted = rule.LastPosted,
                Active = rule.IsActive,
                rule.TransactionStartMonth,
                rule.TransactionEndMonth,
                AlternateBracketMasterHeaderID = rule.ParentId,
                rule.Created,
                rule.CreatedBy,
                LastModified = rule.Modified,
                LastModifiedBy = rule.ModifiedBy,
                PaymentFrequency = (byte?)rule.PaymentFrequency,
                SetupID = rule.ProjectId,
                rule.IsNew
            };
        }

        /// <summary>
        /// ruleId is a separate argument so that InsertAsync can pass the freshly generated id. The
        /// categorization dimension is also mapped as a Branch mapping.
        /// </summary>
        private async Task<object> CreateDetailParametersAsync(Rule rule, int ruleId, int databaseId)
        {
            return new
            {
                MasterHeaderID = ruleId,
                BasedOnID = await GetMappingIdAsync(databaseId, rule.CategorizationDimension, MappingType.Branch),
                BasedOnLinkField = rule.CategorizationCode,
                DateFrom = rule.ValidFrom,
                DateTo = rule.ValidTo
            };
        }

        private async Task<object> CreateBracketHeaderParametersAsync(Rule rule, int masterDetailId, int databaseId)
        {
            // An unset CalculationMethod or BracketPeriod is written as byte 0, the enum default.
            // The measure is mapped as a Scalar mapping. RetrospectiveType is stored as its enum
            // name, which ToRule parses back; null stays NULL.
            return new
            {
                MasterDetailID = masterDetailId,
                CalculationMethodID = (byte)(rule.CalculationMethod ?? default),
                BracketPeriodID = (byte)(rule.BracketPeriod ?? default),
                rule.CumulativePeriodStart,
                BracketBasisID = await GetMappingIdAsync(databaseId, rule.BasedOnMeasure, MappingType.Scalar),
                Retrospective = rule.IsRetrospective,
                ProRata = rule.IsProRata,
                YearlyBracketPeriodStart = rule.BracketPeriodStart,
                ReferencePeriodStartMonth = rule.PreviousPeriodStart,
                ReferencePeriodEndMonth = rule.PreviousPeriodEnd,
                CalculationTypeID = ToCalculationTypeId(rule.CalculationType, rule.PreviousPeriod),
                SeasonalCalendarID = rule.SeasonalCalendarId,
                RetrospectiveType = rule.RetrospectiveType?.ToString(),
                rule.RetrospectiveThreshold
            };
        }

        /// <summary>
        /// Absolute is stored as 0 and a growth rule as its previous-period basis (1 custom, 2
        /// validation date, 3 transaction start and end).
        /// </summary>
        internal static byte ToCalculationTypeId(CalculationType? calculationType, PreviousPeriodType? previousPeriod)
        {
            // Only a growth rule with a previous period stores that period's value. For example,
            // Growth with PreviousPeriod 2 gives 2. Growth with no PreviousPeriod, or a null
            // calculation type, falls through to the Absolute code, so such a rule reads back as
            // Absolute.
            if (calculationType == CalculationType.Growth && previousPeriod.HasValue)
            {
                return (byte)previousPeriod.Value;
            }

            return (byte)CalculationType.Absolute;
        }

        /// <summary>
        /// Fills the fields every rule has, then the calculation settings only when a bracket
        /// header row was joined.
        /// </summary>
        private static Rule ToRule(RuleRow row)
        {
            // A NULL IsNew column becomes false. Other nullable header and detail columns are
            // copied as they are.
            var rule = new Rule
            {
                Id = row.ID,
                Name = row.Code,
                Description = row.Description,
                Type = (RebateType)row.Type,
                BasedOnDimension = row.BasedOnDimension,
                BasedOnCode = row.BasedOnLinkField,
                LastPosted = row.DateLastPosted,
                IsActive = row.Active,
                TransactionStartMonth = row.TransactionStartMonth,
                TransactionEndMonth = row.TransactionEndMonth,
                ParentId = row.AlternateBracketMasterHeaderID,
                Created = row.Created,
                CreatedBy = row.CreatedBy,
                Modified = row.LastModified,
                ModifiedBy = row.LastModifiedBy,
                PaymentFrequency = (RebatePaymentFrequencyType?)row.PaymentFrequency,
                ProjectId = row.SetupID,
                IsNew = row.IsNew ?? false,
                MasterDetailID = row.MasterDetailID,
                ValidFrom = row.DateFrom,
                ValidTo = row.DateTo,
                CategorizationDimension = row.CategorizationDimension,
                CategorizationCode = row.CategorizationCode
            };

            // A rule without a bracket header (a child) keeps every calculation setting unset.
            if (row.BracketHeaderMasterDetailID == null)
            {
                return rule;
            }

            // The stored bytes are cast straight to the enums, without checking that they name a
            // defined member.
            rule.CalculationMethod = (BracketCalculationMethod?)row.CalculationMethodID;
            rule.BracketPeriod = (BracketPeriodType?)row.BracketPeriodID;
            rule.CumulativePeriodStart = row.CumulativePeriodStart;
            rule.BasedOnMeasure = row.BasedOnMeasure;
            // NULL flags in the bracket header read as false.
            rule.IsRetrospective = row.Retrospective ?? false;
            rule.IsProRata = row.ProRata ?? false;
            rule.PreviousPeriodStart = row.ReferencePeriodStartMonth;
            rule.PreviousPeriodEnd = row.ReferencePeriodEndMonth;
            rule.SeasonalCalendarId = row.SeasonalCalendarID;
            rule.RetrospectiveThreshold = row.RetrospectiveThreshold;

            // A NULL or unrecognised name fails to parse and leaves RetrospectiveType unset.
            if (Enum.TryParse(row.RetrospectiveType, out RetrospectiveType retrospectiveType))
            {
                rule.RetrospectiveType = retrospectiveType;
            }

            // Codes 1 to 3 are the previous-period bases written by ToCalculationTypeId. For
            // example, 3 gives Growth with PreviousPeriod 3. A value of 0, NULL or anything
            // outside 1 to 3 gives Absolute.
            if (row.CalculationTypeID is >= 1 and <= 3)
            {
                rule.CalculationType = CalculationType.Growth;
                rule.PreviousPeriod = (PreviousPeriodType)row.CalculationTypeID.Value;
            }
            else
            {
                rule.CalculationType = CalculationType.Absolute;
            }

            return rule;
        }

        /// <summary>
        /// Receives the four columns selected by GetRuleBasicPropertiesForValidation, matched by
        /// name.
        /// </summary>
        private class RuleBasicRow
        {
            public int ID { get; set; }
            public string Code { get; set; }
            public int Type { get; set; }
            public int SetupID { get; set; }
        }

        /// <summary>
        /// Receives the RuleId and ProjectId aliases from GetProjectIdsForRuleIds.
        /// </summary>
        private class RuleProject
        {
            public int RuleId { get; set; }
            public int ProjectId { get; set; }
        }

        /// <summary>
        /// One result row of SELECT_CLAUSE, matched by column name or alias. The bracket header and
        /// mapping columns come from LEFT JOINs and are nullable. A NULL in them reaches ToRule as
        /// null.
        /// </summary>
        private class RuleRow
        {
            public int ID { get; set; }
            public string Code { get; set; }
            public string Description { get; set; }
            public int Type { get; set; }
            public string BasedOnDimension { get; set; }
            public string BasedOnLinkField { get; set; }
            public DateTime? DateLastPosted { get; set; }
            public bool Active { get; set; }
            public DateTime? TransactionStartMonth { get; set; }
            public DateTime? TransactionEndMonth { get; set; }
            public int? AlternateBracketMasterHeaderID { get; set; }
            public DateTime? Created { get; set; }
            public string CreatedBy { get; set; }
            public DateTime? LastModified { get; set; }
            public string LastModifiedBy { get; set; }
            public byte? PaymentFrequency { get; set; }
            public int SetupID { get; set; }
            public bool? IsNew { get; set; }
            /// <summary>
            /// The id of the joined detail row, copied onto Rule.MasterDetailID.
            /// </summary>
            public int MasterDetailID { get; set; }
            public DateTime DateFrom { get; set; }
            public DateTime? DateTo { get; set; }
            public string CategorizationDimension { get; set; }
            public string CategorizationCode { get; set; }
            /// <summary>
            /// NULL exactly when no RBTBracketHeader row matched the detail row. ToRule uses this
            /// to skip all calculation settings.
            /// </summary>
            public int? BracketHeaderMasterDetailID { get; set; }
            public byte? CalculationMethodID { get; set; }
            public byte? BracketPeriodID { get; set; }
            public DateTime? CumulativePeriodStart { get; set; }
            public string BasedOnMeasure { get; set; }
            public bool? Retrospective { get; set; }
            public bool? ProRata { get; set; }
            public DateTime? ReferencePeriodStartMonth { get; set; }
            public DateTime? ReferencePeriodEndMonth { get; set; }
            /// <summary>
            /// Holds 0 for an absolute rule or a previous-period code from 1 to 3, decoded in
            /// ToRule.
            /// </summary>
            public byte? CalculationTypeID { get; set; }
            public int? SeasonalCalendarID { get; set; }
            /// <summary>
            /// Stored as text, the enum name written by CreateBracketHeaderParametersAsync.
            /// </summary>
            public string RetrospectiveType { get; set; }
            public decimal? RetrospectiveThreshold { get; set; }
        }
    }
}
