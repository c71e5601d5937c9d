/*
 * Links one solution to one source by ID, with navigation back to the solution.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Models.Master
{
    public class SolutionSource
    {
        public int ID { get; set; }
        public int SolutionID { get; set; }
        public int SourceID { get; set; }

        public virtual Solution Solution { get; set; }
    }
}
