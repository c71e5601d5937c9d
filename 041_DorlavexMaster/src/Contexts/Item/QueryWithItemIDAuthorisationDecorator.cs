/*
 * Wraps a handler for queries that carry an item ID so that an access check runs first. The check
 * loads the item through FindOrThrowNotFound. For a view it calls AuthoriseWriteActionWithViews,
 * and for any other item it calls AuthoriseAnyActionWithItems with the item's source.
 */
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.CQS;
using Shared.ContextHelpers;
using System.Data.Entity;

namespace Dorlavex.Master.Contexts.Item
{
	internal class QueryWithItemIDAuthorisationDecorator<TQuery, TResponse>
		: IQueryHandler<TQuery, TResponse>
		where TQuery : IQueryWithItemID<TResponse>
	{
		public QueryWithItemIDAuthorisationDecorator(
			DbSet<EFItem> dbSet,
			SingleSourceAuthoriser singleSourceAuthoriser,
			IQueryHandler<TQuery, TResponse> decorated)
		{
			Decorated = decorated;
			DbSet = dbSet;
			SingleSourceAuthoriser = singleSourceAuthoriser;
		}

		public SingleSourceAuthoriser SingleSourceAuthoriser { get; }

		private DbSet<EFItem> DbSet { get; }

		private IQueryHandler<TQuery, TResponse> Decorated { get; }

		public TResponse Handle(TQuery query)
		{
			// The check runs before delegation, so if the lookup or the authoriser throws, the
			// wrapped handler is never reached.
			ThrowIfUserDoesNotHaveAccessToSource(query);
			return Decorated.Handle(query);
		}

		private void ThrowIfUserDoesNotHaveAccessToSource(TQuery query)
		{
			var item = DbSet.FindOrThrowNotFound<EFItem, ItemDto>(query.ItemID);
			
			var source = item.Source;
			
			if (item.IsView)
			{
				SingleSourceAuthoriser.AuthoriseWriteActionWithViews();
			}
			else
			{
				SingleSourceAuthoriser.AuthoriseAnyActionWithItems(source);
			}
		}
	}
}
