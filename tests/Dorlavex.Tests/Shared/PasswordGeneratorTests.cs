/*
 * Tests the fluent password builder and the SQL password helper. The output is random, so the
 * tests check its properties rather than exact values. The policy test repeats 50 times so that a
 * draw missing a minimum is likely to show up.
 */
using System.Linq;
using Xunit;
using Generator = Shared.PasswordGenerator.PasswordGenerator;

namespace Dorlavex.Tests.Shared
{
    public class PasswordGeneratorTests
    {
        [Fact]
        public void Password_policy_minimums_are_all_met()
        {
            for (var i = 0; i < 50; i++)
            {
                // The minimums of 3 uppercase, 2 digits and 2 specials add up to 7 within a length
                // of at least 8, so at least one character is free. Customer-facing output must
                // contain none of 0, O, 1, l or I.
                var password = Generator.Build().MinUppercase(3).MinNumbers(2).MinSpecialCharacters(2).MinLength(8)
                    .CustomerFacing().UseSpecialCharacters().Generate();

                Assert.True(password.Length >= 8);
                Assert.True(password.Count(char.IsUpper) >= 3);
                Assert.True(password.Count(char.IsDigit) >= 2);
                Assert.True(password.Count(c => !char.IsLetterOrDigit(c)) >= 2);
                Assert.DoesNotContain(password, c => "0O1lI".Contains(c));
            }
        }

        [Fact]
        public void Minimum_counts_larger_than_the_length_lengthen_the_password()
        {
            // 5 uppercase plus 5 digits need 10 characters, more than the minimum of 4, so the
            // password grows to exactly 10 instead of failing.
            var password = Generator.Build().MinUppercase(5).MinNumbers(5).MinLength(4).Generate();
            Assert.Equal(10, password.Length);
        }

        [Fact]
        public void Token_without_special_characters_is_alphanumeric_and_random()
        {
            var a = Generator.Build().MinLength(32).CustomerFacing(true).UseSpecialCharacters(false).Generate();
            var b = Generator.Build().MinLength(32).CustomerFacing(true).UseSpecialCharacters(false).Generate();

            Assert.Equal(32, a.Length);
            Assert.True(a.All(char.IsLetterOrDigit));
            // Two 32-character draws matching would be very unlikely, so inequality shows that
            // each call draws fresh.
            Assert.NotEqual(a, b);
        }

        [Fact]
        public void Sql_password_has_every_class_and_no_connection_string_breaking_characters()
        {
            var password = Generator.GenerateSQLPassword(32);

            Assert.Equal(32, password.Length);
            Assert.Contains(password, char.IsUpper);
            Assert.Contains(password, char.IsLower);
            Assert.Contains(password, char.IsDigit);
            // Semicolons, quotes and equals signs are kept out because they separate or quote
            // values in a connection string.
            Assert.DoesNotContain(password, c => ";'\"=".Contains(c));
        }
    }
}
