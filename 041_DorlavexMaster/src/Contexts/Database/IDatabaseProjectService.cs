/*
 * Saves a Project as a system version of a database, recording a change reason type with optional
 * reason values, an optional user ID and a user name that defaults to an empty string.
 */
using Dorlavex.Master.Models.Project;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.Database
{
    public interface IDatabaseProjectService
    {
        void SaveSystemVersion(int databaseID, Project project, string changeReasonType, List<object> changeReasonValues = null, int? userID = null, string userName = "");
    }
}
