/*
 * Asks for the IDs of databases whose design uses the given custom period type.
 */
using System.Collections.Generic;
using Shared.CQS;

namespace Dorlavex.Master.Handlers.ShouldBuild
{
    public class GetIdsThatUseCustomPeriodTypeQuery : IQuery<IEnumerable<int>>
    {
        public int CustomPeriodTypeID { get; set; }
    }
}
