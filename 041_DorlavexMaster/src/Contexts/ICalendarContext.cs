/*
 * Declares calendar persistence: create, update and delete by id, listing all calendars at once or
 * a page at a time through PageRequest and PageResponse, and lookups by id or name.
 */
using System.Collections.Generic;
using Shared.Helpers;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a Calendar context
    /// </summary>
    public interface ICalendarContext
    {
        void Create( Calendar model );
        void Delete( int id );
        IEnumerable<Calendar> GetAll();
        PageResponse<Calendar> GetAll( PageRequest request );
        Calendar GetByID( int id );
        void Update( Calendar model );
        Calendar FindByID( int id );
        Calendar GetByName( string name );
    }
}
