/*
 * Base for every mapping list: a List of MappingBase entries with lookups by exact FromName. Names
 * are added with an empty ToName, and a missing or blank ToName resolves to the from-name itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.QueryModels
{
	public abstract class QueryComponentMappingsList<T> : List<T> where T : Mapping.MappingBase, new()
	{
		public void AddUnmappedMapping( string fromName )
		{
			// Blank names are never stored, so later lookups for them find nothing.
			if ( string.IsNullOrWhiteSpace( fromName ) ) return;
			
			// The new() constraint lets this build an entry of the concrete type.
			this.AddUnique( new T {FromName = fromName} );
		}

		/// <summary>
		/// Null in gives null out; no match or a blank ToName returns fromName unchanged.
		/// </summary>
		public string GetMappingToName( string fromName )
		{
			if ( fromName == null )  return null;

			var mapping = GetMatchingMapping( fromName );

			return string.IsNullOrWhiteSpace( mapping?.ToName ) ? fromName : mapping.ToName;
		}

		public T GetMatchingMapping( string fromName )
		{
			// Comparison is exact and case-sensitive; when several entries match, the first wins.
			return this.FirstOrDefault( mapping => mapping.FromName == fromName );
		}

		/// <summary>
		/// For a blank fromName nothing is added, so the result can be null.
		/// </summary>
		public T GetOrCreateMapping( string fromName )
		{
			if ( GetMatchingMapping( fromName ) == null )
			{
				AddUnmappedMapping( fromName );
			}

			return GetMatchingMapping( fromName );
		}

		public bool HasFromName( string fromName )
		{
			return this.Any( mapping => mapping.FromName == fromName );
		}

		/// <summary>
		/// Stops at the first invalid entry; an empty list is valid.
		/// </summary>
		public virtual bool IsValid()
		{
			foreach ( var mapping in this )
			{
				if ( !mapping.IsValid() )
				{
					return false;
				}
			}

			return true;
		}
	}
}
