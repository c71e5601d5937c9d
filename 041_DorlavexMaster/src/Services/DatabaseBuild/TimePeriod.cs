/*
 * Holds a mutable start and end DateTime; nothing here checks their order.
 */
using System;

namespace Dorlavex.Master.Services.DatabaseBuild
{
    public class TimePeriod
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
