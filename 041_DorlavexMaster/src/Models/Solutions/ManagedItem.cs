using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Dorlavex.Master.Entities;
using Dorlavex.QueryModels;
using Dorlavex.Sync.Entities;
using Shared.Extensions;

namespace Dorlavex.Master.Models.Solutions
{
    // Dorlavex.Master.Models holds model types of these names; this file works on the entities.
    using Folder = Dorlavex.Master.Entities.Folder;
    using UserFolder = Dorlavex.Master.Entities.UserFolder;

    /// <summary>
    /// Represents any Dorlavex Solution item.
    /// </summary>
    public abstract class ManagedItem
    {
        public string HashedSourceSignature { get; set; }

        /// <summary>
        /// Stores the MD5 of the UTF-8 signature as 32 uppercase hex characters without dashes.
        /// This serves as a stable item identifier, not as protection.
        /// </summary>
        public void SignWith(string plainSignature)
        {
            using (var hasher = MD5.Create())
            {
                this.HashedSourceSignature = BitConverter.ToString(hasher.ComputeHash(Encoding.UTF8.GetBytes(plainSignature))).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Adds ' (increment)' to the end of the provided name and
        /// truncates the original name argument to have the overall length be equal or lower to maxLength
        /// </summary>
        protected internal static string IncrementName(string name, int increment, int maxLength)
        {
            var incrementText = $" ({increment})";
            // Example: name "Sales", increment 2, maxLength 50 gives "Sales (2)". Longer names are
            // cut to 46 characters so the total stays at 50.
            return name.Truncate(maxLength - incrementText.Length) + incrementText;
        }

        /// <summary>
        /// Lookups database from mapping and context
        /// </summary>
        protected internal static EFDatabase LookupDatabase(MasterContext masterContext, Mapping mapping, string originalDatabaseName)
        {
            // Only the mapped target name is looked up, not the original name. The result is null
            // when no database has that display name.
            var mappedToName = mapping.Databases.GetMappingToName(originalDatabaseName);
            var mappedDatabase = masterContext.MasterEntities.EFDatabases.FirstOrDefault(d => d.DisplayName == mappedToName);

            return mappedDatabase;
        }

        /// <summary>
        /// Lookup a folder from context, or create a new folder if it doesn't exist
        /// </summary>
        protected internal static Folder LookupOrCreateFolder(MasterContext masterContext, string folderName)
        {
            Folder folder = null;
            // Folders added earlier in the same unit of work are unsaved, so Local is searched
            // first to avoid creating a duplicate.
            folder = masterContext.MasterEntities.Folders.Local.FirstOrDefault(f => f.Name == folderName);

            if (folder == null)
            {
                folder = masterContext.MasterEntities.Folders.FirstOrDefault(f => f.Name == folderName);
            }

            if (folder == null)
            {
                folder = new Folder { Name = folderName };

                // Prepare to save new folder
                masterContext.MasterEntities.Folders.Add(folder);

                // A new folder is linked to the current user so it shows up in that user's
                // folders.
                var userFolder = new UserFolder
                {
                    User = masterContext.UserEntity,
                    Folder = folder
                };

                masterContext.MasterEntities.UserFolders.Add(userFolder);
            }

            return folder;
        }
    }
}
