/*
 * Filter variant whose Apply leaves every table in the command untouched.
 */
namespace Dorlavex.Query.QueryProcessing.WorkingDaysFiltering
{
    internal class NoOpWorkingDaysFilter : IWorkingDaysFilter
    {
        public void Apply(WorkingDaysFilterCommand command)
        {
            //do nothing
        }
    }
}
