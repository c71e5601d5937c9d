/*
 * Turns the organisation's favourites into solution favourite records, keeping the input order.
 * For each favourite it copies the database display name, the folder names and the name. It runs
 * the XML through one shared DefinedPeriodPopulator so period names are filled in. It then signs
 * the record with a key built from the organisation name, the type name and the favourite's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Models.Master;

namespace Dorlavex.Models.SolutionTemplates
{
    public class FavouriteExtractor
    {
        public FavouriteExtractor(IList<Favourite> favourites, string organisationName, Func<int, string> getDefinedPeriodNameByID)
        {
            Favourites = favourites;
            OrganisationName = organisationName;
            GetDefinedPeriodNameByID = getDefinedPeriodNameByID;
        }

        private IList<Favourite> Favourites { get; }
        private Func<int, string> GetDefinedPeriodNameByID { get; }
        private string OrganisationName { get; }

        public List<Dorlavex.Master.Models.Solutions.Favourite> Extract()
        {
            var ret = new List<Dorlavex.Master.Models.Solutions.Favourite>();

            var definedPeriodPopulator = new DefinedPeriodPopulator(GetDefinedPeriodNameByID);

            foreach (var f in Favourites)
            {
                var favourite = new Dorlavex.Master.Models.Solutions.Favourite
                {
                    Database = f.Database.DisplayName,
                    Folders = f.Folders.Select(f => f.Name).ToList(),
                    Name = f.Name,
                    Xml = definedPeriodPopulator.ModifyQueryXmlString(f.Xml)
                };
                // A null organisation name leaves the key starting with a colon. For example,
                // favourite 7 gives ":Favourite:7".
                favourite.SignWith($"{OrganisationName??""}:{nameof(Favourite)}:{f.ID}");
                ret.Add(favourite);
            }

            return ret;
        }
    }
}
