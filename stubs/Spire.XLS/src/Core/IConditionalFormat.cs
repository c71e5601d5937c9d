// Stand-in for Spire.Xls.Core.IConditionalFormat: one condition of a range's conditional formatting.
using System.Drawing;

namespace Spire.Xls.Core
{
    public interface IConditionalFormat
    {
        ConditionalFormatType FormatType { get; set; }

        string FirstFormula { get; set; }

        string SecondFormula { get; set; }

        ComparisonOperatorType Operator { get; set; }

        Color FontColor { get; set; }

        Color BackColor { get; set; }
    }
}
