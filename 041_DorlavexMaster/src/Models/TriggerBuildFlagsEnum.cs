/*
 * Bit flags for build trigger conditions; each named member is a distinct power of two, so values
 * combine with bitwise OR, for example HasDeployed | DesignModified gives 0x11.
 */
using System;

namespace Dorlavex.Master.Models
{
    [Flags]
    public enum TriggerBuildFlagsEnum
    {
        /// <summary>
        /// HasFlag(None) is true for every value, so test for no flags with == None instead.
        /// </summary>
        None = 0,
        HasDeployed = 0x1,
        PreviousBuildNotSuccessful = 0x2,
        BuildDatabaseDoesNotExist = 0x4,
        FirstBuildOfDay = 0x8,
        DesignModified = 0x10,
        DataItemsModifiedBySync = 0x20,
        SyncViewUpdated = 0x40,
        CustomPeriodModified = 0x80,
        NonScheduled = 0x100,
        BudgetIngested = 0x200,
        RealTimeDataIngested = 0x400,
        DataItemDeleted = 0x800,
        CustomActionRan = 0x1000,
        HasRebatesLicense = 0x2000,
        HasCRMLicense = 0x4000,
        DesignVersionMismatch = 0x8000,
        PostSyncScriptHasRun = 0x10000,
        SnapshotUpdated = 0x20000,
        DataItemModified = 0x40000,
        /// <summary>
        /// Set automatically during processing when items may have changed; masked out before
        /// flags are compared.
        /// </summary>
        ItemsMightBeUpdated_IfAllUnchangedThenSuggestLowerPriority = 0x80000,
        ItemsMightBeUpdated_SuggestLowerPriority = 0x100000
    }
}
