/*
 * Finds the one statement with a given name in a given database, optionally counting deleted ones,
 * and throws NotFoundException when there is none.
 */
using System.Data.Entity;
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Dorlavex.FS.Extensions;
using Dorlavex.FS.Models;
using Shared.ContextHelpers;
using Shared.Exceptions;

namespace Dorlavex.FS.Handlers.GetStatementByNameAndDatabaseID
{
    internal class GetStatementByNameAndDatabaseIDHandler
        : EntityTypeContext<Models.Statement, EFStatement>,
            IQueryHandler<GetStatementByNameAndDatabaseIDQuery, Models.Statement>
    {

        public GetStatementByNameAndDatabaseIDHandler(DbSet<EFStatement> dbSetStatement) : base(dbSetStatement)
        {
        }


        public Models.Statement Handle(GetStatementByNameAndDatabaseIDQuery query)
        {
            // SingleOrDefault throws InvalidOperationException if more than one row has both the
            // name and the database ID.
            var entity = EntityDBSet
                .WhereIncludeDeleted(query.IncludeDeleted)
                .SingleOrDefault(s => s.Name == query.Name && s.DatabaseID == query.DatabaseID);

            if (entity == null)
            {
                throw new NotFoundException(typeof(Models.Statement));
            }

            // Mapping goes through the inherited CreateModelFromEntity rather than an injected
            // mapper.
            return CreateModelFromEntity(entity);
        }
    }
}
