/*
 * Checks that deleting a favourite on behalf of another user removes only that user's link row.
 * The two command handlers are built by reflection from AutoFake objects over the entities
 * context, the requestor, the bookmark context and the internal audit context. The UserFavourites
 * set is a list-backed DbSet, so its rows can be read after the command runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Handlers.DeleteFavourite;
using Dorlavex.Master.Handlers.RemoveShare;
using Dorlavex.SharedModels;
using Shared.CQS;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// An administrator deleting a favourite shared with another user (UserController.FavouriteDelete) removes that
    /// user's share, not the administrator's own.
    /// </summary>
    public class DeleteFavouriteShareTests
    {
        /// <summary>
        /// Queries run as LINQ to Objects over Rows, so the handlers see the seeded rows.
        /// RemoveRange takes entities out of Rows, which lets the test read what is left.
        /// </summary>
        private class Set<T> : DbSet<T>, IQueryable<T> where T : class
        {
            public readonly List<T> Rows;
            public Set(params T[] rows) { Rows = rows.ToList(); }
            /// <summary>
            /// ToList captures the entities before Rows changes, since entities may itself be a
            /// query over Rows.
            /// </summary>
            public override IEnumerable<T> RemoveRange(IEnumerable<T> entities) { var gone = entities.ToList(); Rows.RemoveAll(gone.Contains); return gone; }
            Type IQueryable.ElementType => typeof(T);
            Expression IQueryable.Expression => Rows.AsQueryable().Expression;
            IQueryProvider IQueryable.Provider => Rows.AsQueryable().Provider;
            IEnumerator<T> IEnumerable<T>.GetEnumerator() => Rows.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => Rows.GetEnumerator();
        }

        /// <summary>
        /// NonPublic lets non-public constructors be reached, and the argument types pick the
        /// constructor.
        /// </summary>
        private static object Create(Type type, params object[] args) =>
            Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        [Fact]
        public void Deleting_for_a_named_user_removes_that_users_share()
        {
            // Favourite 4 has two links, for user 1 and user 2. It is owned by user 9, so neither
            // linked user is its owner.
            var links = new Set<UserFavourite>(new UserFavourite { FavouriteID = 4, UserID = 1 }, new UserFavourite { FavouriteID = 4, UserID = 2 });
            var entities = AutoFake.Of<IMasterEntities>()
                .On("get_Favourites", _ => new Set<Favourite>(new Favourite { ID = 4, OwnerID = 9, Name = "Sales" }))
                .On("get_UserFavourites", _ => links)
                .On("get_EFSubscribes", _ => new Set<EFSubscribe>())
                .On("get_EFSettings", _ => new Set<EFSetting>()).As<IMasterEntities>();
            // The requestor's ID is 1, the same as the first link. A handler that removed the
            // requestor's own share would leave user 2's row instead.
            var admin = AutoFake.Of<IAuthorisationRequestor>().On("get_ID", _ => 1).As<IAuthorisationRequestor>();
            var bookmarks = AutoFake.Of<IBookmarkContext>().As<IBookmarkContext>();
            var audit = new AutoFake(typeof(IMasterEntities).Assembly.GetType("Dorlavex.Master.Contexts.Internal.Interfaces.IInternalLogAuditContext", true)).Object;
            // The remove-share handler shares the same entities object with the delete handler, so
            // any row it removes disappears from links.
            var removeShare = Create(typeof(RemoveShareCommandHandler), entities, bookmarks, admin);
            var handler = (ICommandHandler<DeleteFavouriteCommand>)Create(typeof(DeleteFavouriteCommandHandler), entities, admin, bookmarks, audit, removeShare);

            handler.Handle(new DeleteFavouriteCommand { FavouriteID = 4, DeleteShareIfNotTheOwner = true, UserToDeleteForId = 2 });

            // Exactly one row must remain, and it must be user 1's.
            Assert.Equal(1, Assert.Single(links.Rows).UserID);
        }
    }
}
