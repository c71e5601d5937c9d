/*
 * Builds the root query type with four fields: all projects, one project, one rule, and a rule's
 * brackets. Each resolver opens its own child lifetime scope, resolves one query handler from it
 * and awaits the handler before the scope is disposed; single-item fields read their ID from a
 * required input-object argument.
 */
using Autofac;

using GraphQL;
using GraphQL.Types;

using Dorlavex.Rebates.API.InputTypes;
using Dorlavex.Rebates.API.QueryTypes;
using Dorlavex.Rebates.Domain.QueryHandlers;

namespace Dorlavex.Rebates.API
{
  public sealed class RebatesQueries : ObjectGraphType
  {
    public RebatesQueries(ILifetimeScope lifetimeScope)
    {

      Field<ListGraphType<ProjectType>>("Projects")
        .ResolveAsync(async _ =>
        {
          // Awaiting inside the using keeps the scope alive until the handler's task completes;
          // returning the task unawaited would dispose the scope first.
          await using var scope = lifetimeScope.BeginLifetimeScope();
          return await scope.Resolve<IGetAllProjects>().HandleAsync();
        });

      Field<ProjectType>("Project")
        .Argument<NonNullGraphType<ProjectInputType>>("project")
        .ResolveAsync(async context =>
        {
          await using var scope = lifetimeScope.BeginLifetimeScope();
          var queryHandler = scope.Resolve<IGetProjectById>();
          var projectInput = context.GetArgument("project", default(ProjectInputType));
          return await queryHandler.HandleAsync(new GetProjectByIdQuery(projectInput.ProjectId));
        });

      Field<Rule>("Rule")
        .Argument<NonNullGraphType<RuleInputType>>("rule")
        .ResolveAsync(async context =>
        {
          await using var scope = lifetimeScope.BeginLifetimeScope();
          var queryHandler = scope.Resolve<IGetRuleById>();
          var ruleInput = context.GetArgument("rule", default(RuleInputType));
          return await queryHandler.HandleAsync(new GetRuleByIdQuery(ruleInput.RuleId));
        });

      // Brackets takes the same rule input argument as Rule and returns the list for that rule ID.
      Field<ListGraphType<BracketType>>("Brackets")
        .Argument<NonNullGraphType<RuleInputType>>("rule")
        .ResolveAsync(async context =>
        {
          await using var scope = lifetimeScope.BeginLifetimeScope();
          var queryHandler = scope.Resolve<IGetBracketsByRule>();
          var ruleInput = context.GetArgument("rule", default(RuleInputType));
          return await queryHandler.HandleAsync(new GetBracketsByRuleQuery(ruleInput.RuleId));
        });
    }
  }
}
