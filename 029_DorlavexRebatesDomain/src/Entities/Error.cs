/*
 * Immutable validation error compared by value; the private constructor leaves Create as the only
 * way to build one.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using CSharpFunctionalExtensions;

namespace Dorlavex.Rebates.Domain.Entities {
	public class Error : ValueObject {
		private Error() {
			
		}
		
		public ErrorCode Code { get; private set; }
		
		public ImmutableList<string> Details { get; private set; }
		
		public int? Id { get; private set; }
		
		public ImmutableList<string> Paths { get; private set; }
		
		/// <summary>
		/// Details and Paths are flattened item by item, so two errors match only when their lists
		/// hold the same strings in the same order.
		/// </summary>
		protected override IEnumerable<object> GetEqualityComponents()
		{
			yield return Code;
        
			foreach (var detail in Details)
			{
				yield return detail;
			}
			
			yield return Id;
        
			foreach (var path in Paths)
			{
				yield return path;
			}
		}
		
		public static Error Create(ErrorCode code, IList<string> details = null, int? id = null, IList<string> paths = null)
		{
			// Null lists become empty, so equality never enumerates null.
			var detailsImmutableList = details == null ? ImmutableList<string>.Empty : ImmutableList.CreateRange(details);
			var pathsImmutableList = paths == null ? ImmutableList<string>.Empty : ImmutableList.CreateRange(paths);

			return new Error { Code = code, Details = detailsImmutableList, Id = id, Paths = pathsImmutableList };
		}
	}
}
