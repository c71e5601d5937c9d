/*
 * Checks which database an externally shared favourite's query runs against. The favourite fake
 * puts favourite 2 on database 7, while the request names database 9. The handler gets a run
 * function that records the database ID it is given and throws QueryRan, so the test ends where
 * the query would start. The recorded ID must be 7.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.QueryExecution;
using Dorlavex.QueryModels;
using Xunit;
using Favourite = Dorlavex.Master.Models.Favourite;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// An externally shared favourite's query (GetDatabaseDataExternalFavouriteResultQueryHandler) runs against the
    /// favourite's own database, not the database the request names.
    /// </summary>
    public class ExternalFavouriteQueryTests
    {
        /// <summary>
        /// Thrown by the run function to stop the handler at the moment it would run the query.
        /// </summary>
        private sealed class QueryRan : Exception { }

        [Fact]
        public void The_query_runs_against_the_favourites_database()
        {
            // MasterContext is made without its constructor; only its user is filled in.
            var masterContext = (MasterContext)FormatterServices.GetUninitializedObject(typeof(MasterContext));
            // Sets the current user to ID 0 through the backing field of _user.
            typeof(MasterContext).GetField("<_user>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(masterContext, new Dorlavex.Master.Models.User { ID = 0 });
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            // The handler reaches the master context through this lazy value.
            typeof(Dorlavex.AppContext).GetField("<LazyMaster>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(appContext, new Lazy<MasterContext>(() => masterContext));
            // GetByID returns a favourite with the asked ID on database 7, shared under an
            // external ID. The query always counts as matching the saved favourite, and the owner
            // is user 1.
            var favourites = AutoFake.Of<IFavouriteContext>()
                .On("GetByID", args => new Favourite { ID = (int)args[0], DatabaseID = 7, ExternalID = "Ab12Cd" })
                .On("IsFavouriteQueryMatchPersistedFavourite", args => true)
                .On("GetOwner", args => new Dorlavex.Master.Models.User { ID = 1 });
            // Stays 0 unless the run function is reached.
            var ranOn = 0;
            // The fifth argument is the run function; its fourth parameter is the database ID the
            // handler chose.
            var handler = new GetDatabaseDataExternalFavouriteResultQueryHandler(appContext, null, favourites.As<IFavouriteContext>(),
                (a, m, q, databaseID, t) => { ranOn = databaseID; throw new QueryRan(); });

            // Favourite 2 is asked for with DatabaseID 9. Reaching QueryRan shows that every check
            // before the run passed.
            Assert.Throws<QueryRan>(() => handler.Handle(new GetDatabaseDataResultQuery { Query = new QueryXml { Fave = new QueryXml.FaveXml { ID = 2 } }, DatabaseID = 9 }));

            // 7 is the favourite's database. A 9 here would mean the request's database was used.
            Assert.Equal(7, ranOn);
        }
    }
}
