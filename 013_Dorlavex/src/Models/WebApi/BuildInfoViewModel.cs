/*
 * Build progress snapshot: a cancellation flag plus log rows. LogRows starts as an empty list
 * rather than null.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;


namespace Dorlavex.Models.WebApi
{
    public class BuildInfoViewModel
    {
        public bool IsCancellationRequested { get; set; }
        public List<CubeLogLine> LogRows { get; set; } = new List<CubeLogLine>();
    }
}
