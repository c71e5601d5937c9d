using System.Collections.Generic;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// A model that can carry custom field values, keyed by custom field ID; a key holds several
    /// values when its table holds several rows for the entity.
    /// </summary>
    public interface ICustomisable
    {
        Dictionary<int, IList<object>> CustomFieldValues { get; set; }
    }
}
