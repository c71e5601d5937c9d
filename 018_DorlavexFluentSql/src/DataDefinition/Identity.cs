/*
 * Renders the IDENTITY(seed, increment) clause of a column as a leaf element with no children; one
 * subclass stores int values and the other decimal values, and both format their SQL the same way.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataDefinition
{
	public abstract class Identity : ISQLElement
	{
		public abstract string SQL { get; }

		public IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
	}

	/// <summary>
	/// Identity types.
	/// </summary>
	internal class IdentityDecimal : Identity
	{
		private readonly decimal _increment;
		private readonly decimal _seed;

		internal IdentityDecimal(decimal seed, decimal increment)
		{
			_seed = seed;
			_increment = increment;
		}

		public override string SQL => $"IDENTITY({_seed}, {_increment})";
	}

	/// <summary>
	/// Identity types.
	/// </summary>
	internal class IdentityInteger : Identity
	{
		private readonly int _increment;
		private readonly int _seed;

		internal IdentityInteger(int seed, int increment)
		{
			_seed = seed;
			_increment = increment;
		}

		/// <summary>
		/// Both values go through string interpolation, so seed 1 and increment 1 give IDENTITY(1,
		/// 1).
		/// </summary>
		public override string SQL => $"IDENTITY({_seed}, {_increment})";
	}
}
