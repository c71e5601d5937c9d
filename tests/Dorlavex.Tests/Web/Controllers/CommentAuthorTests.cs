/*
 * Builds legacy API controllers over a master whose sets find entities by any requested ID and
 * record added comments, then posts a comment whose body names user 2 and checks that the stored
 * comment names user 1, the signed-in user.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Net.Http;
using Dorlavex.Controllers.API;
using Dorlavex.Models.Master;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// A comment posted on a favourite or dashboard (LegacyFavouritesController / LegacyDashboardsController.PostComment)
    /// is stored as written by the signed-in user, whatever user id the body carries.
    /// </summary>
    public class CommentAuthorTests
    {
        private sealed class Master : DorlavexMaster
        {
            /// <summary>
            /// Returns 0 without writing anything, so no database is needed.
            /// </summary>
            public override int SaveChanges() => 0;
        }

        private sealed class Favourites : DbSet<Favourite>
        {
            /// <summary>
            /// Any ID finds an entity carrying that ID, so PostComment(4, ...) always finds
            /// favourite 4.
            /// </summary>
            public override Favourite Find(params object[] keyValues) => new Favourite { ID = (int)keyValues[0] };
        }

        private sealed class Dashboards : DbSet<Dashboard>
        {
            public override Dashboard Find(params object[] keyValues) => new Dashboard { ID = (int)keyValues[0] };
        }

        private sealed class Comments : DbSet<Comment>
        {
            public List<Comment> Added { get; } = new List<Comment>();
            /// <summary>
            /// Keeps each added comment in a list, so the test can read what the controller stored.
            /// </summary>
            public override Comment Add(Comment entity) { Added.Add(entity); return entity; }
        }

        private static (T Controller, Comments Comments) Controller<T>() where T : LegacyBaseApiController, new()
        {
            var profile = new Profile();
            profile["Comments"] = true;
            var comments = new Comments();
            var controller = new T
            {
                master = new Master { User = new User { ID = 1, Username = "ann", Profile = profile }, Favourites = new Favourites(), Dashboards = new Dashboards(), Comments = comments },
                Request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/favourites/4/comments"),
            };
            return (controller, comments);
        }

        [Fact]
        public void A_favourite_comment_is_stored_as_the_signed_in_users()
        {
            var (controller, comments) = Controller<LegacyFavouritesController>();

            var stored = controller.PostComment(4, new CommentDTO { UserID = 2, CommentText = "Looks low" });

            // Assert.Single also proves that exactly one comment was added; its author is user 1
            // although the body said 2.
            Assert.Equal(1, Assert.Single(comments.Added).CreatedByID);
            Assert.Equal(1, stored.UserID);
        }

        [Fact]
        public void A_dashboard_comment_is_stored_as_the_signed_in_users()
        {
            var (controller, comments) = Controller<LegacyDashboardsController>();

            controller.PostComment(4, new CommentDTO { UserID = 2, CommentText = "Looks low" });

            Assert.Equal(1, Assert.Single(comments.Added).CreatedByID);
        }
    }
}
