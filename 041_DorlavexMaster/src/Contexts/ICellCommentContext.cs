/*
 * Declares cell comment storage: create, update, delete and get by id, and listings of all
 * comments, by user id, by a set of byte-array hashes, or filtered against a supplied current
 * version number.
 */
using Dorlavex.Master.Models.CellComments;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a cell comments context
    /// </summary>
    public interface ICellCommentContext
    {
        void Create( CellComment model );
        void Delete( int id );
        CellComment Get( int id );
        IEnumerable<CellComment> GetAll();
        IEnumerable<CellComment> GetNonCurrent( int currentVersion );
        IEnumerable<CellComment> GetByUserID( int userId );
        IEnumerable<CellComment> GetByHashes( IEnumerable<byte[]> hashes );
        void Update( CellComment model );
    }
}
