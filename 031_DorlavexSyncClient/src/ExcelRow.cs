/*
 * A row's cell values, copied from the given sequence at construction and exposed as IExcelRow.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client
{
    public class ExcelRow : List<object>, IExcelRow
    {
        public ExcelRow(IEnumerable<object> collection) : base(collection)
        {
        }
    }
}
