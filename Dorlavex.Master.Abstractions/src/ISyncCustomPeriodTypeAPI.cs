using System.Collections.Generic;
using System.Data;
using Shared.Validation;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Loads custom periods from synced items attached to custom period types.
    /// </summary>
    public interface ISyncCustomPeriodTypeAPI
    {
        bool IsItemAttachedToCustomPeriodType(string sourceName, string itemName);

        IEnumerable<Message> GetValidationMessagesForSyncItemStructure(DataColumnCollection columns);

        /// <summary>
        /// Loads the item's rows as the custom periods of the types it is attached to; returns the failure messages.
        /// </summary>
        IEnumerable<string> FailSafeLoadCustomPeriodsWithValidation(string sourceName, string itemName, DataRowCollection itemData);

        void SubmitFailureReport(IEnumerable<string> report);
    }
}
