using Dorlavex.Master.Contexts.ItemLog;
using Dorlavex.Master.Contexts.SourceLog;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using System;
using System.Collections.Generic;
using ItemLogModel = Dorlavex.Master.Models.ItemLog;

namespace Dorlavex.Master.Contexts
{
    public class ItemLogContext : IItemLogContext
    {
        public ItemLogContext(ISyncEntities syncEntities, ISingleSourceAuthoriser singleSourceAuthoriser)
        {
            // The handler chain is built only on the first read of GetAllForSourceLogID; the
            // default Lazy mode ensures concurrent first reads build it only once.
            LazyGetAllForSourceLogID = new Lazy<IQueryHandler<GetAllForSourceLogIDQuery, IEnumerable<ItemLogModel>>>(() =>
            {
                // The inner handler reads syncEntities.EFItemLogs, and callers only ever receive
                // it wrapped in the source-log decorator, which also gets the entities and the
                // single-source authoriser.
                return new SourceLogQueryAuthorisationDecorator<GetAllForSourceLogIDQuery, IEnumerable<ItemLogModel>>(syncEntities, singleSourceAuthoriser, new GetAllForSourceLogIDQueryHandler(syncEntities.EFItemLogs));
            });
        }


        /// <summary>
        /// Every call returns the same cached decorator instance.
        /// </summary>
        public IQueryHandler<GetAllForSourceLogIDQuery, IEnumerable<ItemLogModel>> GetAllForSourceLogID => LazyGetAllForSourceLogID.Value;

        private Lazy<IQueryHandler<GetAllForSourceLogIDQuery, IEnumerable<ItemLogModel>>> LazyGetAllForSourceLogID { get; }
    }
}
