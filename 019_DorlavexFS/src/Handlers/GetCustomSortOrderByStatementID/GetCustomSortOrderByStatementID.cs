/*
 * Defines the query and handler that load every custom sort order row for one statement and return
 * them as models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Data.Entity;
using AutoMapper;

namespace Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID
{
    public class GetCustomSortOrderByStatementIDQuery : IQuery<IEnumerable<Models.CustomSortOrder>>
    {
        public int StatementID { get; set; }
    }

    public class GetCustomSortOrderByStatementIDHandler : IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<Models.CustomSortOrder>>
    {
        public GetCustomSortOrderByStatementIDHandler(
            DbSet<EFCustomSortOrder> customSortOrderSet,
            IMapper mapper)
        {
            // Both dependencies are checked at construction, so a null one fails when the handler
            // is built rather than on its first query.
            CustomSortOrderSet = customSortOrderSet ?? throw new ArgumentNullException(nameof(customSortOrderSet));
            Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        private IMapper Mapper { get; }
        private DbSet<EFCustomSortOrder> CustomSortOrderSet { get; }

        public IEnumerable<Models.CustomSortOrder> Handle(GetCustomSortOrderByStatementIDQuery query)
        {
            // ToList runs the filter in the database before mapping, so the mapper works on loaded
            // entities; a statement with no rows gives an empty list.
            var entities = CustomSortOrderSet
                .Where(sd => sd.StatementID == query.StatementID).ToList();

            return Mapper.Map<List<Models.CustomSortOrder>>(entities);
        }
    }
}
