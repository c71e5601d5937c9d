/*
 * Creates a batch of rebate rules together with their brackets, groups, inclusion and exclusion
 * restrictions, and an audit log entry. HandleAsync loads the existing rules' basic properties and
 * all projects once. The unit of work's bulk process then calls HandleSingle for each
 * RuleAndRelated with that shared data and gathers the created rules and per-item errors into a
 * CreateRulesResult. HandleSingle builds the rule, inserts it to get its id, and then writes the
 * related records under that id. Each created rule is appended to the shared list, so later
 * entries in the same batch are built against earlier ones.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.Helpers;
using Dorlavex.Rebates.Domain.QueryHandlers;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public interface ICreateRules : IAsyncCommandHandler<CreateRulesCommand, CreateRulesResult>
{
}

/// <summary>
/// Carries the whole batch; each entry is processed separately by CreateRules.HandleSingle.
/// </summary>
public class CreateRulesCommand(IList<RuleAndRelated> rulesAndRelated)
{
    public IList<RuleAndRelated> RulesAndRelated { get; } = rulesAndRelated;
}

/// <summary>
/// Bundles a rule that is not yet built with the data written alongside it once the rule has an id:
/// group names, a brackets builder, and the inclusion and exclusion restrictions.
/// </summary>
public class RuleAndRelated
{
    public RuleAndRelated(
        RuleBuilder ruleBuilder,
        IEnumerable<string> groups,
        BracketsBuilder bracketsBuilder,
        IEnumerable<Restriction> inclusions,
        IEnumerable<Restriction> exclusions)
    {
        RuleBuilder = ruleBuilder;
        Groups = groups;
        BracketsBuilder = bracketsBuilder;
        Inclusions = inclusions;
        Exclusions = exclusions;
    }

    public BracketsBuilder BracketsBuilder { get; private set; }
    public IEnumerable<Restriction> Exclusions { get; }
    public IEnumerable<string> Groups { get; }

    public IEnumerable<Restriction> Inclusions { get; }

    public RuleBuilder RuleBuilder { get; private set; }
}

/// <summary>
/// Rules holds the rules that were created; Errors holds the error lists gathered for the entries.
/// </summary>
public sealed record CreateRulesResult(IList<Rule> Rules, IList<IList<Error>> Errors);

public class CreateRules : ICreateRules
{
    private readonly IBracketRepository _bracketRepository;
    private readonly ICreateAuditLog _createAuditLogHandler;
    private readonly IExclusionRepository _exclusionRepository;
    private readonly IInclusionRepository _inclusionRepository;
    private readonly IProjectRepository _projectRepository;
    private readonly IGenerateRuleAudit _ruleAuditQueryHandler;
    private readonly IRuleRepository _ruleRepository;
    private readonly ISetGroupsHelper _setGroupsHelper;
    private readonly IUnitOfWork _unitOfWork;
    private readonly IUser _user;

    public CreateRules(
        IRuleRepository ruleRepository,
        IBracketRepository bracketRepository,
        IInclusionRepository inclusionRepository,
        IExclusionRepository exclusionRepository,
        IProjectRepository projectRepository,
        IUser user,
        ICreateAuditLog createAuditLogHandler,
        IGenerateRuleAudit ruleAuditQueryHandler,
        ISetGroupsHelper setGroupsHelper,
        IUnitOfWork unitOfWork)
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
    }

    public async Task<CreateRulesResult> HandleAsync(CreateRulesCommand command)
    {
        // This is materialised as a list because HandleSingle adds each newly inserted rule to it,
        // and the same instance is shared by every entry in the command.
        var ruleNamesTypesAndIds = (await _ruleRepository.GetRuleBasicPropertiesForValidation()).ToList();
        var projects = await _projectRepository.GetAllAsync();

        return await _unitOfWork.InvokeBulkProcess(command.RulesAndRelated,
            input => HandleSingle(input, ruleNamesTypesAndIds, projects),
            (_, outputs, errors) => new CreateRulesResult(outputs.ToList(), errors.ToList()));
    }

    private async Task<Result<Rule, IList<Error>>> HandleSingle(RuleAndRelated ruleAndRelated, ICollection<RuleBasicPropertiesForValidation> ruleNamesTypesAndIds, IEnumerable<Project> projects)
    {
        // One timestamp is used for both created and modified, so a new rule starts with equal
        // values.
        var timeNow = DateTime.UtcNow;

        // Build validates the rule against the existing rules and the projects; on failure the
        // entry returns before anything is stored.
        var ruleResult = ruleAndRelated.RuleBuilder
            .WithCreated(timeNow)
            .WithCreatedBy(_user.Username)
            .WithModified(timeNow)
            .WithModifiedBy(_user.Username)
            .WithIsNew(true)
            .Build(ruleNamesTypesAndIds, projects);

        if(ruleResult.IsFailure)
        {
            return Failure(ruleResult);
        }

        var rule = ruleResult.Value;

        // The insert comes before brackets, groups and restrictions because each of them is
        // written using the id it returns.
        var ruleId = await _ruleRepository.InsertAsync(rule);
        rule.Id = ruleId;

        // Child rules get no brackets; every other type must produce a valid bracket set, or the
        // entry returns the bracket errors.
        if(rule.Type != RebateType.Child)
        {
            var bracketResult = ruleAndRelated.BracketsBuilder.Build(
                0,
                rule.CalculationMethod,
                rule.CalculationType,
                rule.Type);

            if(bracketResult.IsFailure)
            {
                return Failure(bracketResult);
            }

            var brackets = bracketResult.Value;
            await _bracketRepository.CreateBracketsForRuleAsync(ruleId, brackets);
        }

        await _setGroupsHelper.CreateGroupsForRuleAsync(rule, ruleAndRelated.Groups);

        await _inclusionRepository.CreateRestrictionsForRule(ruleId, ruleAndRelated.Inclusions);
        await _exclusionRepository.CreateRestrictionsForRule(ruleId, ruleAndRelated.Exclusions);

        // Adding the new rule here lets Build see it when the next entry is validated. For
        // example, the second rule in a command is checked against the first one as well as the
        // stored rules.
        ruleNamesTypesAndIds.Add(new RuleBasicPropertiesForValidation
        {
            Name = rule.Name,
            Type = rule.Type,
            Id = rule.Id,
            ProjectId = rule.ProjectId
        });

        await CreateAuditLog(rule);

        return rule;
    }

    /// <summary>
    /// Takes only the error list of a failed result and re-wraps it as a failure typed to Rule, so
    /// rule and bracket failures share one return type.
    /// </summary>
    private static Result<Rule, IList<Error>> Failure(UnitResult<IList<Error>> result) => Result.Failure<Rule, IList<Error>>(result.Error);

    /// <summary>
    /// Produces the audit form of the rule through the query handler, then passes it to the audit
    /// log handler; this runs last, after all related records are written.
    /// </summary>
    private async Task CreateAuditLog(Rule rule)
    {
        var auditRule = await _ruleAuditQueryHandler.HandleAsync(new(rule, false));
        await _createAuditLogHandler.HandleAsync(new(auditRule));
    }
}
