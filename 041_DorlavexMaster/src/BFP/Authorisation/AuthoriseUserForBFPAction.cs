using Shared.CQS;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.BFP.Authorisation
{
    /// <summary>
    /// Authorises whether the Requesting User has the profile setting needed to Create, Edit or Delete budgets and forecasts.
    /// </summary>
    internal class AuthoriseUserForBFPAction<TCommand> : AuthoriseUserForSingleProfileSettingDecorator<TCommand>
    {
        /// <summary>
        /// Commands need the same profile setting as queries; this class only sets that setting
        /// name.
        /// </summary>
        public AuthoriseUserForBFPAction(ICommandHandler<TCommand> decorated, IAuthorisationRequestor authorisationRequestor)
            : base(decorated, authorisationRequestor, "BudgetingAndForecasting_ManageBudgetsAndForecasts") { }
    }
}
