/*
 * Entity for a named seasonal calendar whose content is kept as one string in Data, with the
 * bracket headers that use it through SeasonalCalendarID.
 */
using System.Collections.Generic;

namespace Dorlavex.Rebates.Entities
{
    public class RBTSeasonalCalendar
    {
        public RBTSeasonalCalendar()
        {
            RBTBracketHeaders = new HashSet<RBTBracketHeader>();
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Data { get; set; }

        public virtual ICollection<RBTBracketHeader> RBTBracketHeaders { get; set; }
    }
}
