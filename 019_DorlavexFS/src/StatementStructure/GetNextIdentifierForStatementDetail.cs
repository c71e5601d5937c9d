/*
 * Produces the next free detail identifier by taking the highest existing one and counting it up
 * like a base-26 number written in the letters a to z.
 */
using System.Text;
using Shared.CQS;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.StatementStructure
{
	public class GetNextIdentifierForStatementDetail : IQueryHandler<GetNextIdentifierForStatementDetailQuery, string>
	{
		public string Handle(GetNextIdentifierForStatementDetailQuery query)
		{
			var currentIdentifiers = new List<string>();
			foreach (var detail in query.CurrentStatementDetails)
				currentIdentifiers.Add(detail.Identifier);
			// Ordering by length first makes longer identifiers rank higher, so ba beats z; with
			// no details, the null result turns into a.
			return IncrementCurrentHighestIndentifier(currentIdentifiers.OrderBy(i => i.Length).ThenBy(i => i).LastOrDefault());
		}

		/// <summary>
		/// Increments the last letter, and each trailing z rolls over to a with a carry to the
		/// left: c gives d, az gives ba, zz gives aaa.
		/// </summary>
		public static string IncrementCurrentHighestIndentifier(string identifierToIncrement)
		{
			var stringBuilderOfCurrentIdentifier = new StringBuilder(identifierToIncrement);
			var currentIndex = stringBuilderOfCurrentIdentifier.Length - 1;
			while (currentIndex >= 0 && stringBuilderOfCurrentIdentifier[currentIndex] == 'z')
				stringBuilderOfCurrentIdentifier[currentIndex--] = 'a';
			if (currentIndex == -1)
				stringBuilderOfCurrentIdentifier.Insert(0, 'a');
			else
				stringBuilderOfCurrentIdentifier[currentIndex]++;

			return stringBuilderOfCurrentIdentifier.ToString();
		}
	}
}
