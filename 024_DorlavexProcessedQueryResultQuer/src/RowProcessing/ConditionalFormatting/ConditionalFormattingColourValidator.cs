/*
 * Limits colours to an alpha from 0 to 1 and red, green and blue channels from 0 to 255, all
 * bounds inclusive.
 */
using FluentValidation;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting
{
    public class ConditionalFormattingColourValidator : AbstractValidator<Colour> 
    {
        public ConditionalFormattingColourValidator()
        {
            RuleFor(c => c.Alpha).InclusiveBetween(0m, 1m);
            RuleFor(c => c.Red).InclusiveBetween(0, 255);
            RuleFor(c => c.Green).InclusiveBetween(0, 255);
            RuleFor(c => c.Blue).InclusiveBetween(0, 255);
        }
    }
}
