using System;

namespace Shared.Security
{
    /// <summary>A stored password with the time it was last changed.</summary>
    public interface IPasswordDetailsAndMeta : IPasswordDetails
    {
        DateTime? LastPasswordChange { get; set; }
    }
}
