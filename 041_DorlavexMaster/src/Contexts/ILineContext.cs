/*
 * Declares line create, update and delete by id, with lookups by id, across all lines, or per
 * dashboard.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface ILineContext
    {
        void Create( Line model );
        void Delete( int id );
        IEnumerable<Line> GetAll();
        IEnumerable<Line> GetAllForDashboard( int dashboardID );
        Line GetByID( int id );
        void Update( Line model );
    }
}
