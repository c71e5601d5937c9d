using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// This exists to prevent creating very large circular dependencies.
    /// This specific context depends on everything else, so no other contexts should depend on this one.
    /// </summary>
    public interface IVersionCreationContext
    {
        void Create(DatabaseProjectVersion model);

        /// <summary>
        /// Returns the created version; bypassModelVersionValidation skips the model version check.
        /// </summary>
        DatabaseProjectVersion CreateIfUnique(DatabaseProjectVersion model, bool bypassModelVersionValidation = false);

        /// <summary>
        /// Returns the version produced by the revert.
        /// </summary>
        DatabaseProjectVersion Revert(int databaseID, int versionID);
    }
}
