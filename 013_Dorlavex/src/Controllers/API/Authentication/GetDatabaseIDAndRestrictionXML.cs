/*
 * Builds, for one user, a map from each database ID linked to that user to the restriction for
 * that user and database, cast to RestrictionXml.
 */
namespace Dorlavex.Controllers.API.Authentication;

using System.Collections.Generic;
using Master;
using Dorlavex.QueryModels;

internal class GetDatabaseIDAndRestrictionXML
{
    public GetDatabaseIDAndRestrictionXML(MasterContext master)
    {
        this.Master = master;
    }

    MasterContext Master { get; }

    internal IDictionary<int, RestrictionXml> ReturnDatabaseIDAndRestrictionXML(Identity.UserId userID)
    {
        var returnList = this.Master.UserDatabase.FindByUserID(userID);

        var dictionary = new Dictionary<int, RestrictionXml>();

        foreach (var result in returnList)
        {
            var databaseID = result.DatabaseID;

            var restriction = this.Master.Restrictions.GetRestrictionForUserAndDatabase(userID.Value, databaseID);
            // Dictionary.Add throws ArgumentException if the user database lookup returns the same
            // database ID twice.
            dictionary.Add(databaseID, (RestrictionXml)restriction);
        }

        return dictionary;
    }
}
