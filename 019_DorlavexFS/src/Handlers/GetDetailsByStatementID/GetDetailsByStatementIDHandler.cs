/*
 * Reads the detail rows of one statement and returns them as a list of models, through an internal
 * handler with its dependencies passed into the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Extensions;
using Dorlavex.FS.Models;
using Shared.CQS;
using Shared.Extensions;

namespace Dorlavex.FS.Handlers.GetDetailsByStatementID
{
    internal class GetDetailsByStatementIDHandler : IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<Models.StatementDetail>>
    {
        public GetDetailsByStatementIDHandler(
            DbSet<EFStatementDetail> statementDetailsSet,
            IMapper mapper)
        {
            // Null dependencies throw here, at construction.
            StatementDetailsSet = statementDetailsSet ?? throw new ArgumentNullException(nameof(statementDetailsSet));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private IMapper Mapper { get; }
        private DbSet<EFStatementDetail> StatementDetailsSet { get; }

        public IEnumerable<Models.StatementDetail> Handle(GetDetailsByStatementIDQuery query)
        {
            // The filter stays an unexecuted query at this point; it runs when the mapper
            // enumerates it into the list, so the result is fully loaded before it is returned.
            var details = StatementDetailsSet
                .Where(sd => sd.StatementID == query.StatementID);
            return Mapper.Map<List<StatementDetail>>(details);
        }
    }
}
