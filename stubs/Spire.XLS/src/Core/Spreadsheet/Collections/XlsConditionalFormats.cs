// Stand-in for a range's conditional formats collection (Spire.Xls.Core.Spreadsheet.Collections): adds conditions
// that the workbook writes out when it is saved.
using Spire.Xls.Core.Spreadsheet;

namespace Spire.Xls.Core.Spreadsheet.Collections
{
    public class XlsConditionalFormats
    {
        private readonly CellRange _range;

        internal XlsConditionalFormats(CellRange range)
        {
            _range = range;
        }

        public IConditionalFormat AddCondition()
        {
            var format = new XlsConditionalFormat(_range.XL);
            _range.Worksheet.Workbook.ConditionalFormats.Add(format);
            return format;
        }
    }
}
