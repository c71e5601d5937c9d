using Dorlavex.SharedModels.CustomActions;
using Newtonsoft.Json.Linq;
using System.Data;

namespace Dorlavex.Master.Helpers.HTTP
{
    /// <summary>
    /// Turns a JSON array of objects into rows of a DataTable whose columns are already defined.
    /// </summary>
    public interface IConverter
    {
        ArrayValueHandling ArrayValueHandling { get; set; }
        string ArrayValueHandlingDelimiter { get; set; }
        string ColumnNameDelimiter { get; set; }
        ObjectValueHandling ObjectValueHandling { get; set; }

        void Fill(JArray array, DataTable dataTable);
    }
}
