/*
 * Maps a stored version of a project, with its project and change log kept as JSON text. Clone
 * turns a version into the first version of a copy for another database. It deserialises the
 * project, refreshes its entity identifiers, records a single "cloned from" change log entry and
 * re-serialises both into a new Version.
 */
namespace Dorlavex.Models.Master
{
    using System;
    using Newtonsoft.Json;
    using Dorlavex.Master.Models.Project;
    using Dorlavex.SharedModels;
    using Shared.DateTimeProvider;

    public class Version
    {
        public int ID { get; set; }
        public int Number { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int DatabaseID { get; set; }
        public string Project { get; set; }
        public int? UserID { get; set; }
        public string ChangeLogs { get; set; }
        public string ModifiedBy { get; set; }

        public virtual Database Database { get; set; }
        public virtual User User { get; set; }

        /// <summary>
        /// Returns the cloned Project object alongside the new version, so the caller can use it
        /// without deserialising the JSON again. The original version is never modified.
        /// </summary>
        public (Version NewVersion, Project ClonedProject) Clone(int databaseID, string clonedFromDisplayName, IAuthorisationRequestor authorisationRequestor, IDateTimeProvider dateTimeProvider)
        {
            var clonedProject = JsonConvert.DeserializeObject<Project>(Project);
            // Called before serialising, so the new version's JSON carries whatever identifiers
            // this sets rather than the source's.
            clonedProject.RefreshEntityIdentifiers();

            var changeLogs = new System.Collections.Generic.List<ChangeLog>()
            {
                new ChangeLog()
                {
                    // Values holds only the source's display name, so a clone of "Budget A" logs
                    // Type "CL_ClonedFrom_" with Values ["Budget A"].
                    Type = "CL_ClonedFrom_",
                    Values = new System.Collections.Generic.List<object>() { clonedFromDisplayName }
                }
            };

            // ID is left unset and Number starts at 1, so the copy's history begins fresh. The
            // timestamp comes from the injected provider rather than the system clock.
            var version = new Version()
            {
                DatabaseID = databaseID,
                ModifiedOn = dateTimeProvider.GetDateTimeUtcNow(),
                Number = 1,
                Project = JsonConvert.SerializeObject(clonedProject),
                ChangeLogs = JsonConvert.SerializeObject(changeLogs),
                ModifiedBy = authorisationRequestor.Username,
                UserID = authorisationRequestor.ID
            };

            return (version, clonedProject);
        }       
    }
}
