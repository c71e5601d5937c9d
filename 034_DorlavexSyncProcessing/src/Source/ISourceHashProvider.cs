/*
 * Computes a hash string for a source entity.
 */
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing.Source
{
    public interface ISourceHashProvider
    {
        string GetSourceHash(EFSource source);
    }
}
