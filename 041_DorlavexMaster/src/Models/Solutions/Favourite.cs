/*
 * Applies a template favourite to a favourite entity. The entity is pointed at the mapped database
 * and given a name that is unique among the user's favourites. Its query XML is then rewritten
 * through the database name mapping and the defined-period ID map, and its folder membership is
 * brought in line with the template's Folders list. The create overload adds the new entity to the
 * context after it is filled. Both ID maps come from databases installed earlier.
 */
using Newtonsoft.Json;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Extensions.Entities;
using Dorlavex.Master.Models.Solutions.Installation;
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Models.Solutions
{
    public class Favourite : ManagedItem
    {
        public Favourite() { Folders = new List<string>(); }

        public string Database { get; set; }
        public List<string> Folders { get; set; }
        public string Name { get; set; }
        public string Xml { get; set; }

        [JsonIgnore]
        internal Dorlavex.Master.Entities.Favourite ResultantFavouriteEntity { get; private set; }

        #region Updaters

        internal void Apply(MasterContext masterContext, Dorlavex.QueryModels.Mapping mapping, Dictionary<int, int> originalToActualDefinedPeriodIDs)
        {
            var favouriteEntity = new Dorlavex.Master.Entities.Favourite();

            Apply(favouriteEntity, masterContext, mapping, originalToActualDefinedPeriodIDs);
            // The entity is added to the context only after all of its fields and folders are set.
            masterContext.MasterEntities.Favourites.Add(favouriteEntity);
        }

        internal void Apply(Dorlavex.Master.Entities.Favourite favouriteEntity, MasterContext masterContext, Dorlavex.QueryModels.Mapping mapping, Dictionary<int, int> originalToActualDefinedPeriodIDs)
        {
            InitialiseFavouriteEntity(favouriteEntity, masterContext, mapping);
            // Must run after initialisation, because it reads the Xml and Database that
            // initialisation assigns.
            UpdateFavouriteEntityXml(favouriteEntity, masterContext, mapping, originalToActualDefinedPeriodIDs);

            // Folders are removed before they are added; a new entity has no folders, so the
            // removal does nothing for it.
            RemoveFromUnnecessaryFolders(favouriteEntity, masterContext);
            AddToRequiredFolders(favouriteEntity, masterContext);

            this.ResultantFavouriteEntity = favouriteEntity;
        }

        internal void InitialiseFavouriteEntity(Dorlavex.Master.Entities.Favourite favouriteEntity, MasterContext masterContext, Dorlavex.QueryModels.Mapping mapping)
        {
            favouriteEntity.Database = ManagedItem.LookupDatabase(masterContext, mapping, Database);
            // The entity's current name is passed, which is null for a new entity, so every
            // existing favourite named Name counts as a clash.
            favouriteEntity.Name = GetNewName(masterContext, favouriteEntity.Name);
            favouriteEntity.Owner = masterContext.UserEntity;
            favouriteEntity.ModifiedOn = System.DateTime.UtcNow;
            favouriteEntity.Xml = Xml;
        }

        internal void UpdateFavouriteEntityXml(Dorlavex.Master.Entities.Favourite favouriteEntity, MasterContext masterContext, Dorlavex.QueryModels.Mapping mapping, Dictionary<int, int> originalToActualDefinedPeriodIDs)
        {
            // Database names in the XML are rewritten using the mapping entry for the template's
            // database name.
            string xml = new QueryXmlMapper(mapping.Databases.GetMatchingMapping(Database)).Apply(favouriteEntity.Xml);
            // Only defined periods without a UserID are offered to the updater.
            var definedPeriodNames = favouriteEntity.Database.DefinedPeriods.Where(dp => !dp.UserID.HasValue).Select(dp => dp.Name);
            var definedPeriodUpdater = new DefinedPeriodUpdater(originalToActualDefinedPeriodIDs, definedPeriodNames, favouriteEntity.Database.ReadableName);

            favouriteEntity.Xml = definedPeriodUpdater.UpdateQueryXml(xml);
        }

        #endregion Updaters

        private void AddToRequiredFolders(Dorlavex.Master.Entities.Favourite favouriteEntity, MasterContext masterContext)
        {
            foreach(string favouriteFolder in Folders)
            {
                // Each folder name is looked up or created, and a folder is linked only once even
                // if the entity already holds it.
                var folder = LookupOrCreateFolder(masterContext, favouriteFolder);

                if(!favouriteEntity.Folders.Contains(folder))
                {
                    favouriteEntity.Folders.Add(folder);
                }
            }
        }

        private string GetNewName(MasterContext masterContext, string currentName = null)
        {
            if(Name == currentName)
            {
                return currentName;
            }
            else
            {
                int i = 0;
                string newName = Name;

                // A name clashes only with favourites that have no owner or belong to the current
                // user, so another user's favourite with the same name does not force a suffix.
                while(masterContext.MasterEntities.Favourites.Local.Any(f => (currentName == null || (currentName != null && currentName != f.Name)) && f.Name == newName && (f.Owner == null || f.Owner.ID == masterContext.User.ID)) ||
                      masterContext.MasterEntities.Favourites.Any(f => (currentName == null || (currentName != null && currentName != f.Name)) && f.Name == newName && (f.Owner == null || f.Owner.ID == masterContext.User.ID)))
                {
                    i++;
                    newName = $"{Name} ({i})";
                }
                return newName;
            }
        }

        private void RemoveFromUnnecessaryFolders(Dorlavex.Master.Entities.Favourite favouriteEntity, MasterContext masterContext)
        {
            // The collection is iterated over a copy because it is modified inside the loop.
            foreach(var folder in favouriteEntity.Folders.ToList())
            {
                if(!Folders.Contains(folder.Name))
                {
                    favouriteEntity.Folders.Remove(folder);
                    // Both sides of the link are removed, and a folder left empty is deleted from
                    // the context.
                    folder.Favourites.Remove(favouriteEntity);

                    if(folder.IsEmpty())
                    {
                        masterContext.MasterEntities.Folders.Remove(folder);
                    }
                }
            }
        }
    }
}
