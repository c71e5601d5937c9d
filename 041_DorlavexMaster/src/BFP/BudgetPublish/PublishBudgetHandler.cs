/*
 * Publishes a budget by passing the command's budget, period, dimension filters and records
 * straight to the real-time data ingestor; nothing is validated or stored here.
 */
using Dorlavex.Master.RealTime;
using Shared.CQS;

namespace Dorlavex.Master.BFP.BudgetPublish
{
    internal class PublishBudgetHandler : ICommandHandler<PublishBudgetCommand>
    {
        private IRealTimeDataIngestor RealTimeDataIngestor { get; }

        public PublishBudgetHandler(IRealTimeDataIngestor realTimeDataIngestor)
        {
            RealTimeDataIngestor = realTimeDataIngestor;
        }

        public void Handle(PublishBudgetCommand command)
        {
            RealTimeDataIngestor.AcceptBFPBudgetUpdate(command.Budget, command.BudgetPeriod, command.DimensionFilters, command.Records);
        }
    }
}
