/*
 * Turns criterion coordinates into SHA-256 digests of their JSON form, yielding each distinct
 * digest once. Before hashing, equality range criteria are rewritten with an empty value, so
 * coordinates that differ only in that range's values produce the same digest.
 */
using System.Collections.Generic;
using System.Linq;
using Criteria = Dorlavex.QueryModels.QueryXml.Criteria;
using static Dorlavex.QueryModels.QueryXml;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Dorlavex.Master.CellComments;

public static class Hashing
{
    public static IEnumerable<byte[]> GetHashes(IEnumerable<CriterionCoordinate> coordinates)
    {
        // Duplicate digests are dropped by byte content, because arrays otherwise compare by
        // reference.
        return coordinates.Select(GetHash).Distinct(new HashEqualityComparer());
    }

    public static byte[] GetHash(CriterionCoordinate coordinate)
    {
        var rangeCriterion = GetRangeCriterion(coordinate.Criterion);

        var criterionString = JsonConvert.SerializeObject(new CriterionCoordinate
        {
            ActivityFilter = coordinate.ActivityFilter,
            Column = coordinate.Column,
            Criterion = rangeCriterion.ToArray()
        });
        return SHA256.Create().ComputeHash(Encoding.Unicode.GetBytes(criterionString));
    }

    private static IEnumerable<Criteria> GetRangeCriterion(IEnumerable<Criteria> criterion)
    {
        return criterion.Select(c =>
        {
            if (c.Type == CriteriaType.Range && c.SearchType == SearchType.Equals)
            {
                // Single throws unless the range has exactly one property.
                return Normalise.GetPropertyCriteria(c.Dimension, c.Properties.Single().Name, c.SearchType, new[] { "" }, null);
            }
            return c;
        });
    }

    private class HashEqualityComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] x, byte[] y)
        {
            return (x ?? new byte[0]).SequenceEqual(y ?? new byte[0]);
        }

        public int GetHashCode(byte[] obj)
        {
            // A constant code puts every digest in one bucket, leaving Equals to decide.
            return 0;
        }
    }
}
