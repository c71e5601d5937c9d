/*
 * Tests the normalizers that DataNormalizerFactory hands out per sync type code. Normalize takes a
 * raw value and the code and returns the text written to part files. It calls the given callback
 * when the value does not fit the type, and the factory's flag decides whether over-long text is
 * cut. Utilities.ConvertFloatToDecimal is tested alongside for its rounding.
 */
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.Normalizers;
using Xunit;

namespace Dorlavex.Tests.Sync
{
    public class NormalizerTests
    {
        /// <summary>
        /// Numbers are trimmed, expanded from exponent form and rounded away from zero (1.005 to
        /// 1.01, and -2.5 to -3 for NB). Booleans print as TRUE or FALSE, times drop fractions of a
        /// second and GUIDs lose braces and case. X and empty input give empty text unflagged.
        /// </summary>
        [Theory]
        [InlineData("N2", "1.005", "1.01")]
        [InlineData("N2", " 12 ", "12.00")]
        [InlineData("N0", "1e3", "1000")]
        [InlineData("NB", "-2.5", "-3")]
        [InlineData("F", "0.1", "0.1")]
        [InlineData("B", "Yes", "TRUE")]
        [InlineData("B", "0", "FALSE")]
        [InlineData("D2CSZ", "2024-03-05", "2024-03-05 00:00:00")]
        [InlineData("D2SCZ", "2024-03-05T13:14:15.123", "2024-03-05 13:14:15")]
        [InlineData("UI", "{6F9619FF-8B86-D011-B42D-00C04FC964FF}", "6f9619ff-8b86-d011-b42d-00c04fc964ff")]
        [InlineData("X", "anything", "")]
        [InlineData("N2", "", "")]
        public void Normalize_writes_the_part_file_form_of_the_type(string type, string value, string expected)
        {
            var invalid = false;
            // The callback flips a local flag, so the test sees whether the value was reported.
            var result = new DataNormalizerFactory(false).GetNormalizerForDataType(type).Normalize(value, type, () => invalid = true);

            Assert.Equal(expected, result);
            Assert.False(invalid);
        }

        [Theory]
        [InlineData("N2", "abc")]
        [InlineData("B", "maybe")]
        [InlineData("D2SCZ", "not a date")]
        [InlineData("UI", "123")]
        public void Normalize_reports_values_that_do_not_fit_and_gives_empty(string type, string value)
        {
            var invalid = false;
            // Text that cannot be read as the type gives empty output and sets the flag.
            var result = new DataNormalizerFactory(false).GetNormalizerForDataType(type).Normalize(value, type, () => invalid = true);

            Assert.Equal(string.Empty, result);
            Assert.True(invalid);
        }

        [Theory]
        [InlineData(true, "abc", true)]
        [InlineData(false, "abcdef", false)]
        public void Text_is_cut_to_its_length_only_when_truncating(bool truncateText, string expected, bool expectedInvalid)
        {
            var invalid = false;
            // T3 allows three characters. With truncation on, abcdef is cut to abc and still
            // reported; with it off, the text passes whole and unreported.
            var result = new DataNormalizerFactory(truncateText).GetNormalizerForDataType("T3").Normalize("abcdef", "T3", () => invalid = true);

            Assert.Equal(expected, result);
            Assert.Equal(expectedInvalid, invalid);
        }

        /// <summary>
        /// Midpoints round away from zero: 2.675 to two places is 2.68, and -0.5 to none is -1.
        /// Non-numeric text gives null.
        /// </summary>
        [Theory]
        [InlineData("2.675", 2, "2.68")]
        [InlineData("-0.5", 0, "-1")]
        [InlineData("x", 2, null)]
        public void ConvertFloatToDecimal_rounds_away_from_zero(string value, int decimals, string expected)
        {
            Assert.Equal(expected, Utilities.ConvertFloatToDecimal(value, decimals));
        }
    }
}
