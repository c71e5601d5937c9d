/*
 * Pairs a summary row's Name and Calculation with a SubstituteValues list, which starts out null.
 */
using System.Collections.Generic;

namespace Dorlavex.QueryModels
{
    public class SummaryRow
    {
        public string Calculation { get; set; }
        
        public string Name { get; set; }

        public List<string> SubstituteValues { get; set; }
    }
}
