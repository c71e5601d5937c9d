/*
 * Applies a batch of rule patches. Each patch changes a rule's own fields and, where it supplies
 * them, the rule's brackets, groups, inclusions and exclusions, and then records an audit entry.
 * HandleAsync loads the rule validation snapshot and all projects once, and hands each patch to
 * the unit of work's bulk process, which turns the per-patch outputs and errors into a
 * PatchRulesResult. HandleSingleAsync runs the steps in a fixed order: fields, reload, brackets,
 * groups, inclusions, exclusions, snapshot refresh, audit. The snapshot list is shared by every
 * patch in the batch and is updated after each successful patch.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;

using Dorlavex.Rebates.CoreServices;

using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.QueryHandlers;
using Dorlavex.Rebates.Domain.Services;
using Dorlavex.Rebates.Domain.Helpers;

using IUser = Dorlavex.Rebates.CoreServices.IUser;


namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    // ReSharper disable ReturnTypeCanBeNotNullable
    public class PatchRules : 
        IPatchRules
    // ReSharper restore ReturnTypeCanBeNotNullable
    {
        /// <summary>
        /// Used as the source name for every tracing activity started in this class.
        /// </summary>
        private const string ClassName = nameof(PatchRules);

        private readonly IBracketRepository _bracketRepository;
        private readonly ICreateAuditLog _createAuditLogHandler;
        private readonly IExclusionRepository _exclusionRepository;
        private readonly IInclusionRepository _inclusionRepository;
        private readonly IProjectRepository _projectRepository;
        private readonly IGenerateRuleAudit _ruleAuditQueryHandler;
        private readonly IRuleRepository _ruleRepository;

        private readonly ISetBracketsHelper _setBracketsHelper;
        private readonly ISetGroupsHelper _setGroupsHelper;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IUser _user;

        public PatchRules(
            IRuleRepository ruleRepository,
            IBracketRepository bracketRepository,
            IInclusionRepository inclusionRepository,
            IExclusionRepository exclusionRepository,
            IProjectRepository projectRepository,
            IUser user,
            ICreateAuditLog createAuditLogHandler,
            IGenerateRuleAudit ruleAuditQueryHandler,
            ISetGroupsHelper setGroupsHelper,
            IUnitOfWork unitOfWork,
            ISetBracketsHelper setBracketsHelper)
        {
            _createAuditLogHandler = createAuditLogHandler;
            _ruleAuditQueryHandler = ruleAuditQueryHandler;
            _setGroupsHelper = setGroupsHelper;
            _unitOfWork = unitOfWork;

            _ruleRepository = ruleRepository;
            _bracketRepository = bracketRepository;
            _inclusionRepository = inclusionRepository;
            _exclusionRepository = exclusionRepository;
            _projectRepository = projectRepository;
            _user = user;
            _setBracketsHelper = setBracketsHelper;
        }

        /// <summary>
        /// Loads the shared lookup data once per batch instead of once per patch, then processes
        /// each patch through the unit of work.
        /// </summary>
        public async Task<PatchRulesResult> HandleAsync(PatchRulesCommand command)
        {
            using (var activity = Tracing.StartActivity(ClassName, nameof(HandleAsync))) {

                // Materialised with ToList because HandleSingleAsync replaces entries by index, so
                // later patches in the same batch see earlier changes.
                var ruleNamesTypesAndIds =
                    (await _ruleRepository.GetRuleBasicPropertiesForValidation())
                    .ToList();

                var projects = await _projectRepository.GetAllAsync();

                return await _unitOfWork.InvokeBulkProcess(
                    command.Patches,
                    input => HandleSingleAsync(input, ruleNamesTypesAndIds, projects),
                    (_, outputs, errors) =>
                        new PatchRulesResult(outputs.ToList(), errors.ToList()));
            }
        }

        /// <summary>
        /// Returns the updated rule, or a list of errors that stops this patch at the first failing
        /// stage.
        /// </summary>
        private async Task<Result<Rule, IList<Error>>> HandleSingleAsync(RulePatch rulePatch, List<RuleBasicPropertiesForValidation> ruleNamesTypesAndIds, IEnumerable<Project> projects)
        {
            using (var activity = Tracing.StartActivity(ClassName, nameof(HandleSingleAsync))) {

                var ruleId = rulePatch.Id;
                var rule = await _ruleRepository.GetByIdAsync(ruleId);


                // A missing rule yields a single DoesNotExist error, and no other step runs for
                // this patch.
                if (rule == null) {
                    var doesntExist = new List<Error>() {
                        Errors.Rule.DoesNotExist(ruleId)
                    };
                    return doesntExist;
                }

                // Field changes are validated and saved first, and a failure here returns before
                // any bracket, group or restriction work.
                var updateRuleResult = await UpdateRule(rule, rulePatch.Rule, ruleNamesTypesAndIds, projects);

                if (updateRuleResult.IsFailure) {
                    return Failure(updateRuleResult);
                }

                // Reloaded so the later steps see the saved field values; bracket building reads
                // CalculationMethod, CalculationType and Type from this instance.
                rule = await _ruleRepository.GetByIdAsync(ruleId);

                var updateBracketsResult = 
                    await UpdateBrackets(rule, rulePatch);

                if (updateBracketsResult.IsFailure) {
                    return Failure(updateBracketsResult);
                }

                // Groups, inclusions and exclusions report no errors, so they run only after
                // brackets have succeeded.
                await UpdateGroups(rule, rulePatch);
                await UpdateInclusions(ruleId, rulePatch);
                await UpdateExclusions(ruleId, rulePatch);

                // Overwrites this rule's snapshot entry with its new name, type and project, so
                // the following patches validate against the updated values and not the ones
                // loaded at the start of the batch.
                var index = ruleNamesTypesAndIds.FindIndex((r) => r.Id == ruleId);
                ruleNamesTypesAndIds[index] = new RuleBasicPropertiesForValidation() {
                    Name = rule.Name,
                    Type = rule.Type,
                    Id = rule.Id,
                    ProjectId = rule.ProjectId,
                };

                // Runs last, so the audit reflects the rule after every requested change.
                await CreateAuditLog(rule);

                return rule;
            }
        }

        /// <summary>
        /// A null BracketsBuilder means the patch leaves brackets alone. Otherwise the brackets are
        /// rebuilt and saved only when they differ from the stored ones and every check passes.
        /// </summary>
        private async Task<UnitResult<IList<Error>>> UpdateBrackets(Rule rule, RulePatch rulePatch) {

            using (var activity = Tracing.StartActivity(ClassName, nameof(UpdateBrackets))) {

                if (rulePatch.BracketsBuilder == null) {
                    return UnitResult.Success<IList<Error>>();
                }

                var brackets = (await _bracketRepository.GetByRuleIdAsync(rule.Id)).ToList();
                var errors = ImmutableList.CreateBuilder<Error>();

                // When the requested brackets equal the stored ones, the change check is skipped,
                // so an unchanged bracket set never fails on it.
                if (BracketsBuilder.BracketsAreEqual(brackets, rulePatch.BracketsBuilder)) {
                    return UnitResult.Success<IList<Error>>();
                }

                // Errors from the change check and from building are gathered together, so one
                // failed attempt reports both kinds.
                errors.AddRange(await _setBracketsHelper.CheckBracketsCanBeChanged(brackets));

                var buildBracketResult = rulePatch.BracketsBuilder
                    .Build(
                        rule.Id,
                        rule.CalculationMethod,
                        rule.CalculationType,
                        rule.Type);

                if (buildBracketResult.IsFailure) {
                    errors.AddRange(buildBracketResult.Error);
                }

                // Nothing is written if either source produced errors; Value is read below only
                // when the build succeeded.
                if (errors.Any()) {
                    IList<Error> errorList = errors;
                    return UnitResult.Failure<IList<Error>>(errorList);
                }

                await _bracketRepository.UpdateBracketsForRuleAsync(rule.Id, buildBracketResult.Value);

                return UnitResult.Success<IList<Error>>();
            }
        }


        /// <summary>
        /// A null Groups leaves groups untouched, and groups that already match the rule are not
        /// rewritten.
        /// </summary>
        private async Task UpdateGroups(Rule rule, RulePatch rulePatch) {

            using (var activity = Tracing.StartActivity(ClassName, nameof(UpdateGroups))) {

                if (rulePatch.Groups == null) return;

                var groupsMatch = await _setGroupsHelper.NewGroupsMatchExistingGroupsOnRuleAsync(rule.Id, rulePatch.Groups);

                if (groupsMatch) return;

                await _setGroupsHelper.UpdateGroupsForRuleAsync(rule, rulePatch.Groups);

            }
        }

        /// <summary>
        /// A null Inclusions leaves inclusions untouched; otherwise the given set goes to the
        /// repository for this rule.
        /// </summary>
        private async Task UpdateInclusions(int ruleId, RulePatch rulePatch) {

            using (var activity = Tracing.StartActivity(ClassName, nameof(UpdateInclusions))) {

                if (rulePatch.Inclusions == null) {
                    return;
                }

                await _inclusionRepository.UpdateRestrictionsForRule(ruleId, rulePatch.Inclusions);
            }
        }

        /// <summary>
        /// Same null rule as inclusions, applied to the exclusion set.
        /// </summary>
        private async Task UpdateExclusions(int ruleId, RulePatch rulePatch) {

            using (var activity = Tracing.StartActivity(ClassName, nameof(UpdateExclusions))) {

                if (rulePatch.Exclusions == null) {
                    return;
                }

                await _exclusionRepository.UpdateRestrictionsForRule(ruleId, rulePatch.Exclusions);
            }
        }

        /// <summary>
        /// Builds a new rule from the existing one plus the name/value patch dictionary, validates
        /// it against the batch snapshot and the projects, and saves it only when it is valid.
        /// </summary>
        private async Task<UnitResult<IList<Error>>> UpdateRule(Rule rule, IDictionary<string, object> rulePatch, IEnumerable<RuleBasicPropertiesForValidation> ruleNamesTypesAndIds, IEnumerable<Project> projects)
        {

            using (var activity = Tracing.StartActivity(ClassName, nameof(UpdateRule))) {

                var (_, isFailure, newRule, errors) =
                    RuleBuilder.FromExisting(rule)
                        .ApplyPatch(rulePatch)
                        .Build(ruleNamesTypesAndIds, projects);

                if (isFailure) {
                    return Failure(errors);
                }


                // Stamps the modification fields with the current user's name before the save.
                newRule.UpdateModifiedFields(_user.Username);

                await _ruleRepository.UpdateAsync(newRule);

                return UnitResult.Success<IList<Error>>();
            }
        }

        /// <summary>
        /// Carries a failed unit result's errors over into the rule-typed result that
        /// HandleSingleAsync returns.
        /// </summary>
        private static Result<Rule, IList<Error>> Failure(UnitResult<IList<Error>> updateRuleResult) {
            var error = updateRuleResult.Error;

            return Result.Failure<Rule, IList<Error>>(error);
        }

        /// <summary>
        /// Wraps a raw error list in the same rule-typed failure.
        /// </summary>
        private static Result<Rule, IList<Error>> Failure(IList<Error> errors) {
            return Result.Failure<Rule, IList<Error>>(errors);
        }

        /// <summary>
        /// Generates the audit form of the rule through the audit query handler, then passes it to
        /// the audit log command handler.
        /// </summary>
        private async Task CreateAuditLog(Rule rule) {

            using (var activity = Tracing.StartActivity(ClassName, nameof(CreateAuditLog))) {

                var generateAuditQuery = new GenerateRuleAuditQuery(rule, false);
                var auditRule = await _ruleAuditQueryHandler.HandleAsync(generateAuditQuery);
                var createAuditLogCommand = new CreateAuditLogCommand(auditRule);
                await _createAuditLogHandler.HandleAsync(createAuditLogCommand);

            }
        }
    }
}
