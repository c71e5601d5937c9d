/*
 * Answers GetAllForSourceLogIDQuery by filtering the item log set on SourceLogID and mapping
 * matches to models through the inherited CreateModelsFromEntities. The filter is an Entity
 * Framework query over the DbSet, so it runs in the database.
 */
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.ContextHelpers;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Contexts.ItemLog
{
    public class GetAllForSourceLogIDQueryHandler : EntityTypeContext<Models.ItemLog, EFItemLog>, IQueryHandler<GetAllForSourceLogIDQuery, IEnumerable<Models.ItemLog>>
    {
        public GetAllForSourceLogIDQueryHandler(
            DbSet<EFItemLog> dbSet)
            : base(dbSet)
        {
        }

        public IEnumerable<Models.ItemLog> Handle(GetAllForSourceLogIDQuery query)
        {
            var entities =
                from il in EntityDBSet
                where il.SourceLogID == query.SourceLogID
                select il;

            return CreateModelsFromEntities(entities);
        }
    }
}
