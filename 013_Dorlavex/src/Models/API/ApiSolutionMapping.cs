/*
 * Pairs a solution with a mapping. Neither member carries a validation attribute.
 */
using Dorlavex.Master.Models.Solutions;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.API
{
    public class ApiSolutionMapping
    {
        public Solution Solution { get; set; }

        public Mapping Mapping { get; set; }

    }
}
