using System.Collections.Generic;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// The cell values of one worksheet row, in column order.
    /// </summary>
    public interface IExcelRow : IList<object>
    {
    }
}
