/*
 * Holds the inputs for the user dialogs partial view. These are the distinct group, team and
 * territory names offered as choices, the master and application contexts, the authorisation
 * objects, and the CRM and Rebates switches.
 */
using System.Collections.Generic;
using Dorlavex.Models.Master;
using Dorlavex.Master.Authorisers;
using Dorlavex.SharedModels;

namespace Dorlavex.Areas.Administration.ViewModels
{
    public class UserDialogsPartialViewModel
    {
        public IEnumerable<string> DistinctGroups { get; set; }

        public IEnumerable<string> DistinctTeams { get; set; }

        public IEnumerable<string> DistinctTerritories { get; set; }

        public DorlavexMaster Master { get; set; }

        public AppContext AppContext { get; set; }

        public IUserAuthoriser UserAuthoriser { get; set; }

        public IAuthorisationRequestor AuthorisationRequestor { get; set; }

        public bool IsCRMEnabled { get; set; }

        public bool IsRebatesEnabled { get; set; }
    }
}
