/*
 * Records pair an ID with a state, and group changes with a default state.
 */
using System.Collections.Generic;

namespace Dorlavex.Cloud.Models
{
	public record Change<I, T>(I ID, T State);

	public record ChangeSet<I, T>(List<Change<I, T>> Changes, T DefaultState);
}
