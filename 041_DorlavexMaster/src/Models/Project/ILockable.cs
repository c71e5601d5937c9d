/*
 * Single settable IsLocked flag, internal to the assembly.
 */
namespace Dorlavex.Master.Models.Project
{
    internal interface ILockable
	{
		bool IsLocked { get; set; }
	}
}
