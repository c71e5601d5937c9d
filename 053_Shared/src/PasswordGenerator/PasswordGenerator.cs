using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Shared.PasswordGenerator
{
    /// <summary>
    /// Builds random passwords and tokens from a cryptographic random source:
    /// <c>PasswordGenerator.Build().MinLength(12).MinNumbers(1).UseSpecialCharacters().Generate()</c>.
    /// </summary>
    public class PasswordGenerator
    {
        internal const string Lowercase = "abcdefghijklmnopqrstuvwxyz";
        internal const string Uppercase = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        internal const string Numbers = "0123456789";
        internal const string SpecialCharacters = "!#$%&*+-?@^_~";

        /// <summary>Characters that read alike (0/O, 1/l/I, 5/S, 2/Z) are left out of customer-facing passwords.</summary>
        internal const string Ambiguous = "0O1lI5S2Z";

        /// <summary>Symbols that are safe inside a SQL Server connection string and T-SQL literal.</summary>
        internal const string SqlSafeSpecialCharacters = "!#$%*+-?@^_~";

        private static readonly RandomNumberGenerator s_random = RandomNumberGenerator.Create();

        private int _minLength = 8;
        private int _minUppercase;
        private int _minLowercase;
        private int _minNumbers;
        private int _minSpecialCharacters;
        private bool _customerFacing;
        private bool _useSpecialCharacters;
        private string _specialCharacters = SpecialCharacters;

        private PasswordGenerator()
        {
        }

        public static PasswordGenerator Build() => new PasswordGenerator();

        public PasswordGenerator MinLength(int length)
        {
            _minLength = length;
            return this;
        }

        public PasswordGenerator MinUppercase(int count)
        {
            _minUppercase = count;
            return this;
        }

        public PasswordGenerator MinLowercase(int count)
        {
            _minLowercase = count;
            return this;
        }

        public PasswordGenerator MinNumbers(int count)
        {
            _minNumbers = count;
            return this;
        }

        /// <summary>
        /// Also turns special characters on when the count is above zero.
        /// </summary>
        public PasswordGenerator MinSpecialCharacters(int count)
        {
            _minSpecialCharacters = count;
            if (count > 0) _useSpecialCharacters = true;
            return this;
        }

        /// <summary>
        /// Leaves out characters that are easily misread.
        /// </summary>
        public PasswordGenerator CustomerFacing(bool customerFacing = true)
        {
            _customerFacing = customerFacing;
            return this;
        }

        /// <summary>
        /// Without special characters, a minimum count of them is ignored.
        /// </summary>
        public PasswordGenerator UseSpecialCharacters(bool useSpecialCharacters = true)
        {
            _useSpecialCharacters = useSpecialCharacters;
            return this;
        }

        /// <summary>
        /// A password of the minimum length (or longer, when the minimum counts add up to more),
        /// with at least the minimum of each class, in random order.
        /// </summary>
        public string Generate()
        {
            var lower = Filter(Lowercase);
            var upper = Filter(Uppercase);
            var numbers = Filter(Numbers);
            var special = _useSpecialCharacters ? Filter(_specialCharacters) : string.Empty;
            var minSpecial = _useSpecialCharacters ? _minSpecialCharacters : 0;

            var characters = new List<char>();
            characters.AddRange(Pick(upper, _minUppercase));
            characters.AddRange(Pick(lower, _minLowercase));
            characters.AddRange(Pick(numbers, _minNumbers));
            characters.AddRange(Pick(special, minSpecial));

            var all = lower + upper + numbers + special;
            var length = Math.Max(_minLength, characters.Count);
            characters.AddRange(Pick(all, length - characters.Count));

            // Fisher-Yates, so the required characters are not always at the front.
            for (var i = characters.Count - 1; i > 0; i--)
            {
                var j = NextInt(i + 1);
                (characters[i], characters[j]) = (characters[j], characters[i]);
            }

            return new string(characters.ToArray());
        }

        /// <summary>
        /// A password for a SQL Server login of the given length: upper and lower case letters,
        /// numbers and symbols that need no quoting in a connection string, at least one of each.
        /// </summary>
        public static string GenerateSQLPassword(int length)
        {
            var generator = Build().MinLength(length).MinUppercase(1).MinLowercase(1).MinNumbers(1).MinSpecialCharacters(1);
            generator._specialCharacters = SqlSafeSpecialCharacters;
            return generator.Generate();
        }

        private string Filter(string characters) => _customerFacing ? new string(characters.Where(c => Ambiguous.IndexOf(c) < 0).ToArray()) : characters;

        private static IEnumerable<char> Pick(string characters, int count)
        {
            if (count <= 0 || characters.Length == 0) yield break;
            for (var i = 0; i < count; i++)
                yield return characters[NextInt(characters.Length)];
        }

        /// <summary>
        /// A uniform random integer in [0, maxExclusive), by rejection so there is no modulo bias.
        /// </summary>
        private static int NextInt(int maxExclusive)
        {
            var bytes = new byte[4];
            var limit = uint.MaxValue - (uint.MaxValue % (uint)maxExclusive);
            uint value;
            do
            {
                lock (s_random)
                    s_random.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
            return (int)(value % (uint)maxExclusive);
        }
    }
}
