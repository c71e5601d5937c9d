/*
 * Pairs two Filter values, View and ViewAndEdit, both null until set.
 */
using Shared.Helpers;

namespace Dorlavex.CRM.Models
{
    public class CRMRestriction
    {
        public Filter View { get; set; }

        public Filter ViewAndEdit { get; set; }
    }
}
