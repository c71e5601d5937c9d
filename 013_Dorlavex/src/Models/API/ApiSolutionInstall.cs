/*
 * Request body pairing a solution with a mapping. Only Solution is marked required for validation.
 */
using System.ComponentModel.DataAnnotations;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.API
{
    public class ApiSolutionInstall
    {
        [Required]
        public Solution Solution { get; set; }
        public Mapping Mapping { get; set; }
    }
}
