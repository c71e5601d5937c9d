/*
 * Supplies Prefix values for part storage: a base prefix, classic-part prefixes from an item log
 * or an item, session-part prefixes from an item log, and a per-version prefix.
 */
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Contexts.Item.Storage;

public interface IPartKeyPrefixResolver
{
	Prefix Base { get; }
	Prefix GetClassicPartsPrefix(EFItemLog itemLog);
	Prefix GetClassicPartsPrefix(IItemEntity item);
	Prefix GetItemSessionPartsPrefix(EFItemLog itemLog);
	/// <summary>
	/// version is nullable, so a prefix can be requested without one.
	/// </summary>
	Prefix GetPrefixForVersion(IItemEntity item, long? version);
}
