/*
 * Cell comment operations. A comment is created against a user, a database, its metadata and a
 * query, and is updated or deleted by ID. Comments are queried in the context of a statement, row
 * selections and a defined period context. Regenerate and migrate passes run over a metadata
 * cache.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.CellComments;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.CellComments
{
    public interface ICellCommentService
    {
        CellCommentDto Create(User user, int databaseID, DatabaseMetadata databaseMetadata, QueryXml queryXml, CellCommentDto cellComment);

        CellCommentDto Update(CellCommentDto cellComment);

        void Delete(int cellCommentID);

        /// <summary>
        /// The database key here is a DatabaseId, whereas Create takes a plain int.
        /// </summary>
        IEnumerable<CellCommentDto> Query(
            User user,
            DatabaseId databaseID, 
            DatabaseMetadata databaseMetadata, 
            QueryXml queryXml, 
            StatementWithDetails statement,
            IEnumerable<IList<Selection>> rowSelections, 
            IDefinedPeriodContext definedPeriodContext
        );

        /// <summary>
        /// Regenerate and Migrate both take the whole metadata cache rather than a single database.
        /// </summary>
        void Regenerate(IDatabaseMetadataCache cache);

        void Migrate(IDatabaseMetadataCache cache);
    }
}
