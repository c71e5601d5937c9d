/*
 * Runs RenameBudgetValidator.ValidateAndThrow on commands that differ only in Name. An accepted
 * name returns normally. A rejected one throws NotValidException whose messages include one on
 * Name carrying the expected code, such as MAX_LENGTH:50 for 51 characters.
 */
using System.Linq;
using Dorlavex.Master.BFP.BudgetRename;
using Dorlavex.Master.BFP.BudgetRename.Validation;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.MasterBudgets
{
    /// <summary>
    /// A budget rename is checked before anything is touched: the new name is required, may not hold
    /// any of \ | @ ! ? ~ &lt; and is at most 50 characters long.
    /// </summary>
    public class RenameBudgetValidatorTests
    {
        private static RenameBudgetCommand Command(string name) =>
            new RenameBudgetCommand { BudgetID = 12, DatabaseID = 3, Name = name };

        /// <summary>
        /// Parentheses, hyphen, slash and ampersand are outside the forbidden set, so these names
        /// pass.
        /// </summary>
        [Theory]
        [InlineData("Forecast 2025")]
        [InlineData("Plan (v2) - Q1/Q2 & more")]
        public void AcceptsAValidName(string name)
        {
            new RenameBudgetValidator().ValidateAndThrow(Command(name));
        }

        /// <summary>
        /// Whitespace alone counts as missing. The last value is five runs of ten digits plus one
        /// more, 51 characters.
        /// </summary>
        [Theory]
        [InlineData(null, "REQUIRED_PROPERTY")]
        [InlineData("   ", "REQUIRED_PROPERTY")]
        [InlineData("Q1|Q2", "INVALID_VALUE")]
        [InlineData("Plan@2025", "INVALID_VALUE")]
        [InlineData("Really?", "INVALID_VALUE")]
        [InlineData("a<b", "INVALID_VALUE")]
        [InlineData("back\\slash", "INVALID_VALUE")]
        [InlineData("123456789012345678901234567890123456789012345678901", "MAX_LENGTH:50")]
        public void RejectsAnInvalidNameWithItsMessage(string name, string expectedMessage)
        {
            var exception = Assert.Throws<NotValidException>(() => new RenameBudgetValidator().ValidateAndThrow(Command(name)));

            var messages = exception.Reports.SelectMany(r => r.Messages).ToList();
            // Uses Contains rather than a single match, since other messages may sit alongside the
            // expected one.
            Assert.Contains(messages, m => m.Property == nameof(RenameBudgetCommand.Name) && m.Value == expectedMessage);
        }

        [Fact]
        public void AcceptsANameOfExactlyFiftyCharacters()
        {
            // Exactly 50 characters is the boundary and is accepted.
            new RenameBudgetValidator().ValidateAndThrow(Command(new string('a', 50)));
        }
    }
}
