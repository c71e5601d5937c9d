/*
 * Reads one database's history rows from the master entities and turns them into models, newest
 * StartDate first.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts.Interfaces;
using Models = Dorlavex.Master.Models;
using Entities = Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts
{
    public class DatabaseHistoriesContext : EntityContext<Models.DatabaseHistory, Entities.DatabaseHistory>, IDatabaseHistoriesContext
    {
        #region Dependencies

        /// <summary>
        /// The same object the base class receives, kept here so queries can reach the
        /// DatabaseHistories set directly.
        /// </summary>
        private Entities.IMasterEntities MasterEntities { get; }

        #endregion

        #region Constructor

        public DatabaseHistoriesContext(Entities.IMasterEntities masterEntities)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        #endregion

        #region IEntityContext Methods

        /// <summary>
        /// The filter and the order are built as one query before conversion. An unknown databaseID
        /// gives an empty sequence, not an error.
        /// </summary>
        public IEnumerable<Models.DatabaseHistory> GetAllForDatabase(int databaseID)
        {
            var databaseHistories = MasterEntities.DatabaseHistories
                .Where(dh => dh.DatabaseID == databaseID)
                .OrderByDescending(m => m.StartDate);

            return CreateModelsFromEntities(databaseHistories);
        }

        #endregion
    }
}
