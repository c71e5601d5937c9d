/*
 * Contract for filters that act on a working-days filter command.
 */
namespace Dorlavex.Query.QueryProcessing.WorkingDaysFiltering
{
    internal interface IWorkingDaysFilter
    {
        void Apply(WorkingDaysFilterCommand command);
    }
}
