/*
 * Stores a project design as a new numbered version of a database, together with a JSON change log
 * that records why it changed. A save is skipped when the serialized project equals the latest
 * stored one.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.Project;
using Shared.EF.Context;
using Newtonsoft.Json;

namespace Dorlavex.Master.Contexts.Database
{
    class DatabaseProjectService : IDatabaseProjectService
    {
        public DatabaseProjectService(
            IDatabaseRepository databaseRepository,
            IDbContext dbContext)
        {
            DatabaseRepository = databaseRepository;
            DbContext = dbContext;
        }

        private IDatabaseRepository DatabaseRepository { get; }

        private IDbContext DbContext { get; }

        public void SaveSystemVersion(int databaseID,
            Project project,
            string changeReasonType,
            List<object> changeReasonValues,
            int? userID,
            string userName)
        {
            // The public overload resolves the entity by id and delegates, passing userID and
            // userName explicitly, so the private defaults are not used from here.
            var database = DatabaseRepository.GetEntityByID(databaseID);
            SaveSystemVersion(database,
                project,
                changeReasonType,
                changeReasonValues,
                userID,
                userName);
        }

        private void SaveSystemVersion(EFDatabase database,
            Project project,
            string changeReasonType,
            List<object> changeReasonValues,
            int? userID = null,
            string userName = "")
        {
            var latestVersion = database.LatestVersion;

            // Versions are compared by their serialized ToString form, so saving an unchanged
            // project adds no version and keeps the number.
            if (latestVersion != null && latestVersion.Project == project.ToString())
            {
                return;
            }

            var changeLogs = new List<ChangeLog>() { new ChangeLog()
            {
                Type = changeReasonType,
                Values = changeReasonValues ?? new List<object>()
            } };

            var newVersion = new EFVersion()
            {
                DatabaseID = database.ID,
                ModifiedOn = DateTime.UtcNow,
                ModifiedBy = userName,
                Number = latestVersion == null ? 1 : latestVersion.Number + 1,
                Project = project.ToString(),
                UserID = userID,
                ChangeLogs = JsonConvert.SerializeObject(changeLogs)
            };

            database.Versions.Add(newVersion);
            // The save goes through the injected IDbContext rather than the repository that loaded
            // the entity.
            DbContext.SaveChanges();
        }
    }
}
