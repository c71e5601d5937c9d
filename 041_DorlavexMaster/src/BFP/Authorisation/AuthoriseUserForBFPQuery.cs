using Shared.CQS;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.BFP.Authorisation
{
    /// <summary>
    /// Authorises whether the Requesting User has the profile setting needed to Read and Manage budgets and forecasts.
    /// </summary>
    internal class AuthoriseUserForBFPQuery<TQuery, TResponse> : AuthoriseUserForSingleProfileSettingDecoratorQuery<TQuery, TResponse>
        where TQuery : IQuery<TResponse>
    {
        /// <summary>
        /// Uses the same setting name as the command decorator, so a user who can read budgets can
        /// also manage them.
        /// </summary>
        public AuthoriseUserForBFPQuery(IQueryHandler<TQuery, TResponse> decorated, IAuthorisationRequestor authorisationRequestor)
            : base(decorated, authorisationRequestor, "BudgetingAndForecasting_ManageBudgetsAndForecasts")
        { }
    }
}
