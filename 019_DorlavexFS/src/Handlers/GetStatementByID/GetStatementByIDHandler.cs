/*
 * Loads one statement by primary key and maps it to the model.
 */
using Shared.CQS;
using System;
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.ContextHelpers;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.GetStatementByID
{
    internal class GetStatementByIDHandler : IQueryHandler<GetStatementByIDQuery, Models.Statement>
    {
        public GetStatementByIDHandler(DbSet<EFStatement> statementsSet, IMapper mapper)
        {
            StatementsSet = statementsSet ?? throw new ArgumentNullException(nameof(statementsSet));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }


        private IMapper Mapper { get; }
        private DbSet<EFStatement> StatementsSet { get; }

        public Models.Statement Handle(GetStatementByIDQuery query)
        {
            // The result is mapped with no null check of its own, so the case of an unknown ID is
            // left to FindOrThrowNotFound.
            var statement = StatementsSet.FindOrThrowNotFound(query.StatementID);
            return Mapper.Map<Models.Statement>(statement);
        }
    }
}
