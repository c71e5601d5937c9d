/*
 * Pairs a dimension name with its global ID, which may be absent.
 */
using System;

namespace Dorlavex.Database.Metadata
{
	public record DimensionNameAndGlobalId(
		string Name,
		Guid? GlobalId
	);
}
