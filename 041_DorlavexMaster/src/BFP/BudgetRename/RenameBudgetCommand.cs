#nullable enable

namespace Dorlavex.Master.BFP.BudgetRename
{
    using JetBrains.Annotations;

    /// <summary>
    /// Command to rename a budget.
    /// </summary>
    [PublicAPI]
    public class RenameBudgetCommand : IHasBudgetIDAndDatabaseID, IHasDatabaseID
    {
        #region Properties
        /// <summary>
        /// The ID of the budget
        /// </summary>
        public int BudgetID { get; set; }
        
        /// <summary>
        /// Gets/sets the target database ID
        /// </summary>
        public int DatabaseID { get; set; }

        /// <summary>
        /// Gets/sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string? Name { get; set; }

        /// <summary>
        /// The ID of the user performing the command. Could be null if the
        /// renaming was done by some automated process.
        /// </summary>
        public int? RenamingUserID { get; set; }

        /// <summary>
        /// The name of the user performing the command. Could be null if the
        /// renaming was done by some automated process.
        /// </summary>
        public string? RenamingUserName { get; set; }
        #endregion
    }
}
