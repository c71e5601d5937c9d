using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.Database
{
    public interface IDatabaseStore
    {
        /// <summary>
        /// Create a new empty database.
        /// </summary>
        Dorlavex.Master.Models.Database CreateNewDesignerDatabase(string databaseTitle, bool isFinanceDatabase);

        /// <summary>
        /// Create a new empty database with copied settings.
        /// </summary>
        Dorlavex.Master.Models.Database CreateDesignerDatabaseWithGivenSettings(string newDatabaseTitle, bool isFinanceDatabase, IEnumerable<ISetting> settingsToCopy);

        /// <summary>
        /// Create a new database with everything installed except the databaseid.
        /// </summary>
        EFDatabase CreateNewDatabaseFromSolution(string databaseTitle, bool isFinanceDatabase);
    }

}
