/*
 * Extends the security log writer with delete by id, paged reading with an optional search, and
 * lookup by id.
 */
using Dorlavex.Master.Models;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    public interface ILogSecurityContext : ILogSecurityWriterContext
    {
        void Delete(int id);
        PageResponse<LogSecurity> GetAll( PageRequest pageRequest, string search = null );
        LogSecurity GetByID( int id );
    }
}
