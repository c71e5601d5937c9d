using System.Collections.Generic;

namespace Shared.Helpers
{
    /// <summary>
    /// Builds a hash code from several values: HashCode.Start.Hash(a).Hash(b), then cast to int.
    /// A null value hashes as 0.
    /// </summary>
    public struct HashCode
    {
        private readonly int value;

        private HashCode(int value)
        {
            this.value = value;
        }

        public static HashCode Start => new HashCode(17);

        public HashCode Hash<T>(T obj)
        {
            var h = EqualityComparer<T>.Default.GetHashCode(obj);
            unchecked
            {
                return new HashCode(value * 31 + h);
            }
        }

        public static implicit operator int(HashCode hashCode) => hashCode.value;

        public override int GetHashCode() => value;
    }
}
