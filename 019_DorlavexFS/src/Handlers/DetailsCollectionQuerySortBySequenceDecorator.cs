/*
 * Wraps another details query handler and returns its statement details sorted by ascending
 * Sequence, so the inner handler never has to order them itself.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    internal class DetailsCollectionQuerySortBySequenceDecorator<TQuery>
        : IQueryHandler<TQuery, IEnumerable<StatementDetail>> where TQuery : IQuery<IEnumerable<StatementDetail>>
    {
        public DetailsCollectionQuerySortBySequenceDecorator(IQueryHandler<TQuery, IEnumerable<StatementDetail>> decoratee)
        {
            Decoratee = decoratee;
        }

        private IQueryHandler<TQuery, IEnumerable<StatementDetail>> Decoratee { get; }

        public IEnumerable<StatementDetail> Handle(TQuery query)
        {
            var statementDetails = Decoratee.Handle(query);

            // OrderBy is deferred and stable: the sort runs when the caller enumerates, and
            // details that share a Sequence keep the inner handler's order.
            return statementDetails.OrderBy(detail => detail.Sequence);
        }
    }
}
