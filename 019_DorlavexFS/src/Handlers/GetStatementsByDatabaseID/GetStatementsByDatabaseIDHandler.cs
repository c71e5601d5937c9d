/*
 * Lists a database's statements, optionally including deleted ones, and appends generated
 * placeholder statements before mapping them all to models.
 */
using System.Collections.Generic;
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Linq;
using System.Data.Entity;
using System;
using System.Data.SqlClient;
using AutoMapper;
using System.Data;
using Shared.ContextHelpers;
using Dorlavex.FS.Defaults;
using Dorlavex.FS.Extensions;
using Dorlavex.SharedModels;

namespace Dorlavex.FS.Handlers.GetStatementsByDatabaseID
{
    internal class GetStatementsByDatabaseIDHandler
        : EntityTypeContext<Models.Statement, EFStatement>,
            IQueryHandler<GetStatementsByDatabaseIDQuery, IEnumerable<Models.Statement>>
    {

        public GetStatementsByDatabaseIDHandler(DbSet<EFStatement> dbSetStatement, IMapper mapper) : base(dbSetStatement)
        {
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }


        private IMapper Mapper { get; }

        /// <inheritdoc />
        public IEnumerable<Models.Statement> Handle(GetStatementsByDatabaseIDQuery query)
        {
            // ToList materializes the rows into a mutable list so that entries not stored in the
            // database can be appended.
            var entityStatements = EntityDBSet
                .WhereIncludeDeleted(query.IncludeDeleted)
                .Where(s => s.DatabaseID == query.DatabaseID).ToList();

            // GeneratePlaceholderStatements takes no database ID, so the placeholders are added
            // even for a database with no rows; they come after the stored statements in the
            // result.
            entityStatements.AddRange(SystemStatements.GeneratePlaceholderStatements());
            
            return Mapper.Map<List<Models.Statement>>(entityStatements);
        }
    }
}
