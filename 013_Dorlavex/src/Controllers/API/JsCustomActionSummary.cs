using System;
using System.Collections.Generic;
using Dorlavex.Master.Models;
using Shared.Models;

namespace Dorlavex.Controllers.API
{
    /// <summary>
    /// One row of the custom actions list as the web client reads it: the schedule parsed from its
    /// JSON and the name of the solution the action belongs to.
    /// </summary>
    public class JsCustomActionSummary
    {
        public JsCustomActionSummary(int id, string type, string name, Schedule schedule, DateTime? nextRun, string description, string group, string solutionName, int? solutionID, IEnumerable<MiniCustomActionDto> triggeredBy)
        {
            ID = id;
            Type = type;
            Name = name;
            Schedule = schedule;
            NextRun = nextRun;
            Description = description;
            Group = group;
            SolutionName = solutionName;
            SolutionID = solutionID;
            TriggeredBy = triggeredBy;
        }

        public int ID { get; }
        public string Type { get; }
        public string Name { get; }
        public Schedule Schedule { get; }
        public DateTime? NextRun { get; }
        public string Description { get; }
        public string Group { get; }
        public string SolutionName { get; }
        public int? SolutionID { get; }
        public IEnumerable<MiniCustomActionDto> TriggeredBy { get; }
    }
}
