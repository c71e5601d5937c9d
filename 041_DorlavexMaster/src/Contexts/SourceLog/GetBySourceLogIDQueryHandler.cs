/*
 * Answers a GetBySourceLogIDQuery by looking up the source log entity by ID and converting it into
 * the SourceLog model.
 */
using System.Data.Entity;
using Shared.ContextHelpers;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.SourceLog
{
    public class GetBySourceLogIDQueryHandler : EntityTypeContext<Models.SourceLog, EFSourceLog>, IGetBySourceLogIDQueryHandler
    {
        public GetBySourceLogIDQueryHandler(ISyncEntities syncEntities)
            : base(syncEntities.EFSourceLogs)
        {
        }

        /// <summary>
        /// Both the lookup and the mapping come from the EntityTypeContext base, which the
        /// constructor binds to EFSourceLogs.
        /// </summary>
        public Models.SourceLog Handle(GetBySourceLogIDQuery query)
        {
            return CreateModelFromEntity(GetEntityByID(query.SourceLogID));
        }
    }
}
