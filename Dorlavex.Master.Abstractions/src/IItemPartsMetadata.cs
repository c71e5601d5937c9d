using System;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// What the part store records about one uploaded version of an item's parts.
    /// </summary>
    public interface IItemPartsMetadata
    {
        /// <summary>
        /// When the upload of this version ended, if recorded.
        /// </summary>
        DateTime? UploadEndMoment { get; }
    }
}
