/*
 * Builds a flat audit snapshot of one rebate rule. The rule arrives on the query, and seven
 * repository reads fetch its project plus the groups, inclusions, exclusions, attachments,
 * comments and brackets stored under the rule's id. The reads run one after another, each awaited
 * before the next starts, all inside one tracing activity. The results are mapped into an
 * AuditRule: enum values become their names, child lists are sorted, and growth-specific fields
 * are filled only for growth calculations. The handler's only fields are its repository
 * references.
 */
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.Helpers;
using Dorlavex.Rebates.Domain.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;

namespace Dorlavex.Rebates.Domain.QueryHandlers
{
    internal class GenerateRuleAudit : IGenerateRuleAudit
    {
        /// <summary>
        /// Source name passed to the tracing activity along with the method name.
        /// </summary>
        private const string ClassName = "GenerateRuleAudit";

        public GenerateRuleAudit(IProjectRepository projectRepository,
                                IGroupRepository groupRepository,
                                IInclusionRepository inclusionRepository,
                                IExclusionRepository exclusionRepository,
                                IAttachmentRepository attachmentRepository,
                                ICommentRepository commentRepository,
                                IBracketRepository bracketRepository)
        {
            _projectRepository = projectRepository;
            _groupRepository = groupRepository;
            _inclusionRepository = inclusionRepository;
            _exclusionRepository = exclusionRepository;
            _attachmentRepository = attachmentRepository;
            _commentRepository = commentRepository;
            _bracketRepository = bracketRepository;
        }

        /// <summary>
        /// Takes the rule and the IsDeleted flag from the query. The deleted flag is copied into
        /// the audit as given and is not checked against storage.
        /// </summary>
        public async Task<AuditRule> HandleAsync(GenerateRuleAuditQuery query)
        {
            // The using block disposes the activity on every exit path, including a thrown
            // exception, so it spans all seven reads and the mapping.
            using (var activity = Tracing.StartActivity(ClassName, nameof(HandleAsync)))
            {
                var rule = query.Rule;

                // The project must exist, because its Name is read below without a null check. The
                // six child collections are guarded with ?. and become null properties when a
                // repository returns null.
                var project = await _projectRepository.GetByIdAsync(rule.ProjectId);
                var groups = await _groupRepository.GetByRuleIdAsync(rule.Id);
                var includes = await _inclusionRepository.GetByRuleIdAsync(rule.Id);
                var excludes = await _exclusionRepository.GetByRuleIdAsync(rule.Id);
                var attachments = await _attachmentRepository.GetByRuleIdAsync(rule.Id);
                var comments = await _commentRepository.GetByRuleIdAsync(rule.Id);
                var brackets = await _bracketRepository.GetByRuleIdAsync(rule.Id);

                // Child lists are ordered so that audits of the same rule line up: restrictions by
                // dimension then code, attachments by file name, comments by date added, and
                // brackets by AmountFrom then AmountTo. The Select calls are deferred, so the
                // mapping runs when the consumer enumerates them. Each bracket bound prefers the
                // growth percentage, then the amount, then MIN or MAX. For example,
                // PercentageGrowthFrom null with AmountFrom 500 shows "500", and both null shows
                // "MIN". A missing Percentage becomes 0. Variance months need Growth with a Custom
                // previous period, while PreviousYear needs only Growth.
                var response = new AuditRule
                {
                    ID = rule.Id,
                    ProjectID = rule.ProjectId,
                    ProjectName = project.Name,
                    ModifiedOn = rule.Modified,
                    ModifiedBy = rule.ModifiedBy,
                    Name = rule.Name,
                    Type = Enum.GetName(typeof(RebateType), rule.Type),
                    ActiveStatus = rule.IsActive,
                    ValidFrom = rule.ValidFrom,
                    ValidTo = rule.ValidTo,
                    Groups = groups?.Select(group => new AuditGroup
                    {
                        ID = group.ID,
                        Description = group.Description
                    }),
                    IsDeletedStatus = query.IsDeleted,
                    Includes = includes?
                        .OrderBy(inc => inc.BasedOnDimension)
                        .ThenBy(inc => inc.BasedOnCode)
                        .Select(inclusion => new AuditRestriction
                        {
                            Dimension = inclusion.BasedOnDimension,
                            Entity = inclusion.BasedOnCode
                        }),
                    Excludes = excludes?
                        .OrderBy(exc => exc.BasedOnDimension)
                        .ThenBy(exc => exc.BasedOnCode)
                        .Select(exclusion => new AuditRestriction
                        {
                            Dimension = exclusion.BasedOnDimension,
                            Entity = exclusion.BasedOnCode
                        }),
                    BasedOnDimension = rule.BasedOnDimension,
                    BasedOnEntity = rule.BasedOnCode,
                    Prorata = rule.IsProRata,
                    Retrospective = rule.IsRetrospective,
                    RetrospectiveType = EnumHelper.GetEnumName(rule.RetrospectiveType),
                    RetrospectiveThreshold = rule.RetrospectiveThreshold,
                    PaymentFrequency = EnumHelper.GetEnumName(rule.PaymentFrequency),
                    PaymentDimension = rule.CategorizationDimension,
                    PaymentEntity = rule.CategorizationCode,
                    Attachments = attachments?.OrderBy(ra => ra.FileName).Select(attachment => new AuditAttachment
                    {
                        AttachmentFilename = attachment.FileName,
                        Note = attachment.Description,
                    }),
                    Comments = comments?.OrderBy(ra => ra.DateAdded).Select(comment => new AuditComment
                    {
                        Note = comment.Body
                    }),
                    AmountsPer = EnumHelper.GetEnumName(rule.BracketPeriod),
                    CumulativePeriodStart = rule.CumulativePeriodStart,
                    CalculationMethod = EnumHelper.GetEnumName(rule.CalculationMethod),
                    CalculationType = EnumHelper.GetEnumName(rule.CalculationType),
                    Calendar = rule.SeasonalCalendarId,
                    Brackets = brackets?.OrderBy(bd => bd.AmountFrom).ThenBy(bd => bd.AmountTo).Select(bd => new AuditBracket
                    {
                        ValueFrom = bd.PercentageGrowthFrom?.ToString() ?? bd.AmountFrom?.ToString() ?? "MIN",
                        ValueTo = bd.PercentageGrowthTo?.ToString() ?? bd.AmountTo?.ToString() ?? "MAX",
                        Percentage = bd.Percentage ?? 0.0m
                    }),
                    VarianceStartMonth = rule.CalculationType == CalculationType.Growth && rule.PreviousPeriod == PreviousPeriodType.Custom ? rule.PreviousPeriodStart : null,
                    VarianceEndMonth = rule.CalculationType == CalculationType.Growth && rule.PreviousPeriod == PreviousPeriodType.Custom ? rule.PreviousPeriodEnd : null,
                    PreviousYear = rule.CalculationType == CalculationType.Growth ? EnumHelper.GetEnumName(rule.PreviousPeriod) : null
                };

                return response;
            }
        }

        /// <summary>
        /// Repositories are assigned once by the constructor and never replaced.
        /// </summary>
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IBracketRepository _bracketRepository;
        private readonly ICommentRepository _commentRepository;
        private readonly IExclusionRepository _exclusionRepository;
        private readonly IGroupRepository _groupRepository;
        private readonly IInclusionRepository _inclusionRepository;
        private readonly IProjectRepository _projectRepository;
    }
}
