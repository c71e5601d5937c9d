/*
 * Turns an int or a string into an int ID by hashing its bytes with MD5 and reading the first four
 * bytes of the digest as an int. If that value is already in the given scope, it steps up by one
 * until it finds a free value. The public overloads only turn their input into bytes and a set
 * before handing off to the private Generate.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Dorlavex.Master.Helpers.DatabaseBuild.BuildTimeProjectProcessing;

internal class DeterministicIDGenerator
{
    public int Generate(int id, IEnumerable<int> uniquenessScope) =>
        Generate(
            id,
            new HashSet<int>(uniquenessScope)
        );

    public int Generate(string name, IEnumerable<int> uniquenessScope) =>
        Generate(
            Encoding.UTF8.GetBytes(name),
            new HashSet<int>(uniquenessScope)
        );

    public int Generate(int id, ISet<int> uniquenessScope) =>
        Generate(
            BitConverter.GetBytes(id),
            uniquenessScope
        );

    /// <summary>
    /// The loop body returns on its first pass, so each taken value costs one recursive call. For
    /// example, with 5 and 6 in scope, 5 gives 7. The scope is only read, never added to, so a
    /// caller that wants distinct results must add each returned ID to the set before the next
    /// call.
    /// </summary>
    int EnsureUniqueId(int id, ISet<int> uniquenessScope)
    {
        while (uniquenessScope.Contains(id))
        {
            return EnsureUniqueId(id + 1, uniquenessScope);
        }

        return id;
    }

    int Generate(byte[] bytes, ISet<int> uniquenessScope)
    {
        int deterministicID = BitConverter.ToInt32(
            MD5.Create().ComputeHash(bytes), 0
        );

        int id = EnsureUniqueId(deterministicID, uniquenessScope);

        return id;
    }
}
