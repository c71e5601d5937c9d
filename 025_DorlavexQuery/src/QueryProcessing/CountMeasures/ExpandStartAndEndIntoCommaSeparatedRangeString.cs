using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.CountMeasures
{
	internal static class ExpandStartAndEndIntoCommaSeparatedRangeString
	{
		/// <summary>
		/// Returns one number when start equals end. When start is greater than end the result is
		/// empty.
		/// </summary>
		public static string Expand(int start, int end)
		{
			if (start == end)
			{
				return start.ToString();
			}

			return GetRangeString(start, end);
		}

		/// <summary>
		/// Get all numbers in the range between start and end, inclusively. E.g. 1,3 -&gt; (1,2,3).
		/// </summary>
		internal static IReadOnlyList<int> GetNumbersInRange(int start, int end)
		{
			var numbers = new List<int>();
			// Inclusive of end. Uses int, so end equal to int.MaxValue overflows i and never
			// stops.
			for (var i = start; i <= end; i++) { numbers.Add(i); }
			return numbers;
		}

		private static string GetRangeString(int start, int end)
		{
			// E.g. 3,5 gives "3,4,5", with no spaces or brackets.
			return string.Join(",", GetNumbersInRange(start, end));
		}
	}
}
