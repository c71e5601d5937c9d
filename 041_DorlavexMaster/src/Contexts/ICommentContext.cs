/*
 * Declares comment create, update, delete and lookup by id, plus listings per dashboard or per
 * favourite; both listings take nullable ids.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface ICommentContext
    {
        void Create( Comment model );
        void Delete( int id );
        IEnumerable<Comment> GetAllForDashboard( int? dashboardID );
        IEnumerable<Comment> GetAllForFavourite( int? favouriteID );
        Comment GetByID( int id );
        void Update( Comment model );
    }
}
