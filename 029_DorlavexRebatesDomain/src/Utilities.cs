/*
 * Helpers for adding to a collection only when absent and for building a name not yet taken by
 * appending a counter.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Domain
{
	public static class Utilities
	{
		public static void AddUnique<T>(this ICollection<T> list, T item)
		{
			if (!list.Contains(item))
				list.Add(item);
		}

		public static string CreateUniqueName(string baseName, IEnumerable<string> existingNames)
		{
			var increment = 1;

			var uniqueName = baseName;
			// E.g. base "Rule" with "Rule" and "Rule 1" taken tries "Rule 1", then returns "Rule
			// 2".
			while (existingNames.Contains(uniqueName))
			{
				// From 100 characters on, the candidate's tail, as long as the counter's digits,
				// is replaced by the counter.
				if (uniqueName.Length >= 100)
				{
					var truncatedString = uniqueName.Remove(uniqueName.Length - increment.ToString().Length);
					uniqueName = $"{truncatedString}{increment}";
				}
				else
				{
					uniqueName = (uniqueName.Length != 99) ? $"{baseName} {increment}" : $"{baseName}{increment}";
				}

				increment += 1;
			}

			return uniqueName;
		}
	}
}
