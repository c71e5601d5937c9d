/*
 * Defines named unit prefixes with symbols and multipliers: UnitPrefix uses powers of 1000, and
 * BinaryUnitPrefix hides those statics with powers of 1024.
 */
namespace Dorlavex.FluentSql.Units
{
    public class UnitPrefix
    {
        public string Name { get; }
        public string Symbol { get; }
        public decimal Multiplier { get; }

        protected UnitPrefix(string name, string symbol, decimal multiplier)
        {
            Name = name;
            Symbol = symbol;
            Multiplier = multiplier;
        }

        public override string ToString() => Symbol;

        /// <summary>
        /// Each static property builds a new instance per read, and equality is not overridden, so
        /// two reads are different objects.
        /// </summary>
        public static UnitPrefix None => new UnitPrefix("", "", 1);

        public static UnitPrefix Kilo => new UnitPrefix("kilo", "k", 1000);

        public static UnitPrefix Mega => new UnitPrefix("mega", "M", 1000000);

        public static UnitPrefix Giga => new UnitPrefix("giga", "G", 1000000000);

        public static UnitPrefix Tera => new UnitPrefix("tera", "T", 1000000000000);
    }

    public class BinaryUnitPrefix : UnitPrefix
    {
        private BinaryUnitPrefix(string name, string symbol, decimal multiplier)
            : base(name, symbol, multiplier)
        {
        }

        /// <summary>
        /// These hide the base statics, so the multiplier used depends on the type named at the
        /// call; the symbols match the decimal ones.
        /// </summary>
        public new static BinaryUnitPrefix None => new BinaryUnitPrefix("", "", 1);

        public new static BinaryUnitPrefix Kilo => new BinaryUnitPrefix("kilo", "k", 1024);

        /// <summary>
        /// Math.Pow returns a double; these powers of two cast to long exactly, e.g. Mega is
        /// 1048576.
        /// </summary>
        public new static BinaryUnitPrefix Mega => new BinaryUnitPrefix("mega", "M", (long)(System.Math.Pow(1024, 2)));

        public new static BinaryUnitPrefix Giga => new BinaryUnitPrefix("giga", "G", (long)(System.Math.Pow(1024, 3)));

        public new static BinaryUnitPrefix Tera => new BinaryUnitPrefix("tera", "T", (long)(System.Math.Pow(1024, 4)));
    }
}
