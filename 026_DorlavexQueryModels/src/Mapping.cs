/*
 * Holds a JSON-serialisable set of renames, each pairing a from-name with a to-name. The renames
 * are grouped per database by query element kind: defined periods, dimensions with their own
 * property renames, measures, streams and transaction properties. Every list shares the lookup and
 * validation logic of QueryComponentMappingsList, and every entry derives from MappingBase, whose
 * equality rests on both names. A DatabaseMapping is filled from a query, or applied to one, by
 * handing itself to the matching QueryXml method.
 */
using Newtonsoft.Json;

namespace Dorlavex.QueryModels
{
	public class Mapping
	{
		/// <summary>
		/// Blank or whitespace input yields null rather than an empty Mapping, so callers must
		/// check the result. Any other text goes to Json.NET, and its errors on malformed text pass
		/// up unchanged.
		/// </summary>
		public static Mapping FromJson( string json )
		{
			if ( !string.IsNullOrWhiteSpace( json ) )
			{
				return JsonConvert.DeserializeObject<Mapping>( json );
			}

			return null;
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject( this );
		}

		/// <summary>
		/// Initialised here so that a new Mapping, or JSON without a Databases key, starts with an
		/// empty list instead of null.
		/// </summary>
		public DatabaseMappingsList Databases { get; set; } = new DatabaseMappingsList();

		public class DatabaseMapping : MappingBase
		{
			public DefinedPeriodMappingsList DefinedPeriods { get; set; } = new DefinedPeriodMappingsList();

			public DimensionMappingsList Dimensions { get; set; } = new DimensionMappingsList();
			public MeasureMappingsList Measures { get; set; } = new MeasureMappingsList();

			public StreamMappingsList Streams { get; set; } = new StreamMappingsList();

			public TransactionPropertyMappingsList TransactionProperties { get; set; } = new TransactionPropertyMappingsList();

			/// <summary>
			/// A null query is ignored; otherwise the query itself performs the renames using this
			/// mapping. The method is virtual so a subclass can change how the mappings are
			/// applied.
			/// </summary>
			public virtual void ApplyTo( QueryXml queryXml )
			{
				if ( queryXml == null ) return;

				queryXml.ApplyMappings( this );
			}

			/// <summary>
			/// This is the reverse direction: the query records its names into this mapping's
			/// lists. A null query leaves the mapping untouched.
			/// </summary>
			public void PopulateFrom( QueryXml queryXml )
			{
				if ( queryXml == null ) return;

				queryXml.PopulateMappings( this );
			}
		}

		public class DatabaseMappingsList : QueryComponentMappingsList<DatabaseMapping>
		{
		}

		public class DefinedPeriodMapping : MappingBase
		{
			public DefinedPeriodMapping()
			{
			}

			public DefinedPeriodMapping( string fromName, string toName ) : base( fromName, toName )
			{
			}
		}

		public class DefinedPeriodMappingsList : QueryComponentMappingsList<DefinedPeriodMapping>
		{
		}

		public class DimensionMapping : MappingBase
		{
			public DimensionMapping()
			{
			}

			public DimensionMapping( string fromName, string toName ) : base( fromName, toName )
			{
			}

			public DimensionPropertyMappingsList Properties { get; set; } = new DimensionPropertyMappingsList();

			public void AddUnmappedPropertyMapping( string fromName )
			{
				Properties.AddUnmappedMapping( fromName );
			}

			public string GetPropertyMappingToName( string fromName )
			{
				return Properties.GetMappingToName( fromName );
			}

			/// <summary>
			/// Both of the dimension's own names must be non-blank, and so must the names of every
			/// property mapping. An empty Properties list counts as valid.
			/// </summary>
			public override bool IsValid()
			{
				return base.IsValid() && Properties.IsValid();
			}
		}

		public class DimensionMappingsList : QueryComponentMappingsList<DimensionMapping>
		{
			/// <summary>
			/// The dimension is added first so that the lookup below can find it. A property named
			/// exactly "Code" only registers its dimension and gets no property entry.
			/// </summary>
			internal void AddUnmappedPropertyMapping( string dimensionName, string propertyName )
			{
				AddUnmappedMapping( dimensionName );

				if ( propertyName != "Code" )
				{
					var dimensionMapping = GetMatchingMapping( dimensionName );
					dimensionMapping.AddUnmappedPropertyMapping( propertyName );
				}
			}

			/// <summary>
			/// Falls back through two levels. An unknown dimension returns the property name as
			/// given. A known dimension defers to its property list, which also returns the input
			/// when there is no entry or its ToName is blank. Example: with Region holding
			/// Name-&gt;Title, ("Region","Name") gives "Title" and ("Region","Size") gives "Size".
			/// </summary>
			internal string GetPropertyMappingToName( string dimensionName, string propertyName )
			{
				var dimensionMapping = GetMatchingMapping( dimensionName );

				return dimensionMapping?.GetPropertyMappingToName( propertyName ) ?? propertyName;
			}
		}

		public class DimensionPropertyMapping : MappingBase
		{
			public DimensionPropertyMapping()
			{
			}

			public DimensionPropertyMapping( string fromName, string toName ) : base( fromName, toName )
			{
			}
		}

		public class DimensionPropertyMappingsList : QueryComponentMappingsList<DimensionPropertyMapping>
		{
		}

		public class MappingBase
		{
			public MappingBase()
			{
			}

			public MappingBase( string fromName, string toName )
			{
				FromName = fromName;
				ToName   = toName;
			}

			/// <summary>
			/// These attribute messages serve attribute-based validation; IsValid below runs its
			/// own whitespace check and does not read them.
			/// </summary>
			[System.ComponentModel.DataAnnotations.Required( ErrorMessage = "REQUIRED_PROPERTY" )] 
			public string FromName { get; set; }
			[System.ComponentModel.DataAnnotations.Required( ErrorMessage = "REQUIRED_PROPERTY" )] 
			public string ToName   { get; set; }

			/// <summary>
			/// The runtime type check keeps, for example, a DimensionMapping from equalling a
			/// MeasureMapping that carries the same two names.
			/// </summary>
			public override bool Equals( object obj )
			{
				if ( ReferenceEquals( null, obj ) ) return false;
				if ( ReferenceEquals( this, obj ) ) return true;
				if ( obj.GetType() != this.GetType() ) return false;
				return Equals( obj as MappingBase );
			}

			/// <summary>
			/// Compares both names ordinally, so two entries with the same FromName but different
			/// ToName are not equal. Called directly, this overload does not check the runtime
			/// type.
			/// </summary>
			public bool Equals( MappingBase other )
			{
				if ( ReferenceEquals( null, other ) ) return false;
				return string.Equals( FromName, other.FromName ) && string.Equals( ToName, other.ToName );
			}

			/// <summary>
			/// Built only from the two names that Equals compares, so equal mappings hash alike.
			/// The unchecked block lets the multiply by 397 wrap on overflow instead of throwing.
			/// </summary>
			public override int GetHashCode()
			{
				unchecked
				{
					return ( ( FromName?.GetHashCode() ?? 0 ) * 397 ) ^ ToName?.GetHashCode() ?? 0;
				}
			}

			/// <summary>
			/// Null, empty and whitespace-only names all fail.
			/// </summary>
			public virtual bool IsValid()
			{
				return !string.IsNullOrWhiteSpace( FromName ) && !string.IsNullOrWhiteSpace( ToName );
			}
		}

		public class MeasureMapping : MappingBase
		{
			public MeasureMapping()
			{
			}

			public MeasureMapping( string fromName, string toName ) : base( fromName, toName )
			{
			}
		}

		public class MeasureMappingsList : QueryComponentMappingsList<MeasureMapping>
		{
		}

		public class StreamMapping : MappingBase
		{
			public StreamMapping()
			{
			}

			public StreamMapping( string fromName, string toName ) : base( fromName, toName )
			{
			}
		}

		public class StreamMappingsList : QueryComponentMappingsList<StreamMapping>
		{
		}

		public class TransactionPropertyMapping : MappingBase
		{
			public TransactionPropertyMapping()
			{
			}

			public TransactionPropertyMapping( string fromName, string toName ) : base( fromName, toName )
			{
			}
		}

		public class TransactionPropertyMappingsList : QueryComponentMappingsList<TransactionPropertyMapping>
		{
		}
	}
}
