/*
 * Declares DorlavexConnect persistence: create, clone by id, update, single and bulk delete,
 * listing, schedule reads and writes, and building a DorlavexConnectLoggingMdlc from an id,
 * version and scheduled flag.
 */
using System.Collections.Generic;
using Dorlavex.Master.Helpers.DorlavexConnect;
using Dorlavex.Master.Models;
using Shared.Helpers;
using Shared.Models;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a dorlavexConnect context
    /// </summary>
    public interface IDorlavexConnectContext
    {
        void Create( DorlavexConnect model );
        DorlavexConnect Clone( int id );
        DorlavexConnect GetByIdOrThrow( int id );
        /// <summary>
        /// The PageRequest defaults to null, so the list can be requested without paging arguments.
        /// </summary>
        IEnumerable<DorlavexConnect> GetAll( PageRequest request = null );
        void Update( DorlavexConnect model );
        void Delete( int id );
        void Delete( IEnumerable<int> ids );
        DorlavexConnectLoggingMdlc GetLoggingMdlc(int dorlavexConnectId, int version, bool isScheduled);
        void UpdateScheduleAndNextRun( int dorlavexConnectID, Schedule schedule );
        Schedule GetSchedule( int dorlavexConnectID );
    }
}
