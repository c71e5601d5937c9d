/*
 * Two vertices are equal when both are null or their Identifier strings match exactly (ordinal),
 * and the hash comes from Identifier alone, so it agrees with Equals.
 */
using System.Collections.Generic;

namespace Dorlavex.FS.Calculation
{
    internal class DefaultVertexComparer : EqualityComparer<IVertex>
    {
        public override bool Equals(IVertex x, IVertex y)
        {
            return (x == null && y == null) || (x != null && y != null && string.Equals(x.Identifier, y.Identifier));
        }

        public override int GetHashCode(IVertex obj)
        {
            unchecked
            {
                return (int)Shared.Helpers.HashCode.Start.Hash(obj?.Identifier);
            }
        }
    }
}
