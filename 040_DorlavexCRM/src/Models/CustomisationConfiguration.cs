/*
 * Bundles custom fields, customisations and lists of SQL lookup values keyed by int. None of these
 * properties has an initializer, so each is null until set.
 */
using System.Collections.Generic;

namespace Dorlavex.CRM.Models
{
    public class CustomisationConfiguration
    {
        public IEnumerable<CustomField> CustomFields { get; set; }

        public IEnumerable<Customisation> Customisations { get; set; }

        public Dictionary<int, List<SqlLookupValue>> SqlLookupValues { get; set; }
    }
}
