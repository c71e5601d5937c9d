/*
 * Describes a scripted integration item with its code, schedule, linked databases and parameters,
 * and writes it into a new stored custom action. Apply first clears the entity's old database
 * links and parameters. It then converts the model's fields when Type or Sql hold query data,
 * picks a unique name, copies the scalar fields and rebuilds the child lists. Databases are
 * resolved through the given Mapping and are skipped when no match is found. The current user is
 * granted the action, and the entity is exposed through ResultantIntegrationEntity.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.QueryModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Master.Models.Solutions
{
    public class Integration : ManagedItem
    {
        public Integration()
        {
            Databases = new List<Database>();
            Parameters = new List<Parameter>();
        }

        public string Code { get; set; }

        public List<Database> Databases { get; set; }

        public string Description { get; set; }

        public string GroupName { get; set; }

        public string Icon { get; set; }

        public string Language { get; set; }
        
        public string Name { get; set; }

        public DateTime? NextRun { get; set; }

        public List<Parameter> Parameters { get; set; }

        public string ScheduleJSON { get; set; }

        public string Sql { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Json.NET consults this by convention, so Sql is never written out, though it is still
        /// read when deserializing.
        /// </summary>
        public bool ShouldSerializeSql()
        {
            return false;
        }

        public class Database
        {
            public string Dimension { get; set; }

            public string Name { get; set; }

            public string Property { get; set; }

            public string Stream { get; set; }
        }

        public class Parameter
        {
            private string _value;

            public bool IsRequired { get; set; }

            public string Lookup { get; set; }

            public string Name { get; set; }

            public int? Sequence { get; set; }

            public string Title { get; set; }

            public string Type { get; set; }

            public string Value
            {
                // The stored value is hidden whenever Type is "Secret": every reader of the
                // getter, Json.NET serialization included, gets null, while the setter still keeps
                // the value.
                get { return Type != "Secret" ? _value : null; }
                set { _value = value; }
            }
        }

        [JsonIgnore]
        internal EFCustomAction ResultantIntegrationEntity { get; private set; }

        internal void Apply(MasterContext masterContext, Mapping mapping)
        {
            // A new entity has a null Name, so GetNewName treats every existing action with this
            // model's Name as a clash.
            var integrationEntity = new EFCustomAction();
            Apply(integrationEntity, masterContext, mapping);
            masterContext.MasterEntities.EFCustomActions.Add(integrationEntity);
        }

        internal void Apply(EFCustomAction integrationEntity, MasterContext masterContext, Mapping mapping)
        {
            masterContext.MasterEntities.EFCustomActionDatabases.RemoveRange(integrationEntity.CustomActionDatabases);
            masterContext.MasterEntities.EFParameters.RemoveRange(integrationEntity.Parameters);

            UpdateFromPossibleOldIntegrationModel();

            integrationEntity.Name = GetNewName(masterContext, integrationEntity.Name);
            integrationEntity.Code = Code;
            integrationEntity.Description = Description;
            integrationEntity.GroupName = GroupName;
            integrationEntity.Icon = Icon;
            integrationEntity.Language = Language;
            integrationEntity.NextRun = NextRun;
            integrationEntity.ScheduleJSON = ScheduleJSON;
            integrationEntity.Type = Type;

            foreach (var database in Databases)
            {
                var integrationDatabaseEntity = new EFCustomActionDatabase();
                var databaseEntity = LookupDatabase(masterContext, mapping, database.Name);
                if (databaseEntity != null)
                {
                    ObjectExtensions.CopyProperties(integrationDatabaseEntity, database);
                    integrationDatabaseEntity.Database = databaseEntity;
                    integrationEntity.CustomActionDatabases.Add(integrationDatabaseEntity);
                }
            }

            foreach (var parameter in Parameters)
            {
                var parameterEntity = new EFParameter();
                ObjectExtensions.CopyProperties(parameterEntity, parameter);
                integrationEntity.Parameters.Add(parameterEntity);
            }

            // The check keeps the current user from being added twice when an existing entity is
            // applied again.
            if (!integrationEntity.Users.Contains(masterContext.UserEntity)) {
                integrationEntity.Users.Add(masterContext.UserEntity);
            }

            ResultantIntegrationEntity = integrationEntity;
        }

        private string GetNewName(MasterContext masterContext, string currentName = null)
        {
            // Keeping the same name needs no search, and this also covers the case where both
            // names are null.
            if (Name == currentName) {
                return currentName;
            }
            var counter = 0;
            var newName = Name;
            // Both the tracked but unsaved actions and the stored ones are searched, so two
            // integrations applied in one batch also get distinct names. An action whose name
            // equals currentName is not counted, so a renamed entity never clashes with itself.
            while (masterContext.MasterEntities.EFCustomActions.Local.Any(i => {
                return ((currentName != null && currentName != i.Name) || currentName == null ) && i.Name == newName;
            }) || masterContext.MasterEntities.EFCustomActions.Any(d => ((currentName != null && currentName != d.Name) || currentName == null) && d.Name == newName))
            {
                counter++;
                // Each candidate is built from the original Name and the growing counter, not from
                // the previous candidate.
                newName = IncrementName(Name, counter, 50);
            }
            return newName;
        }

        private void UpdateFromPossibleOldIntegrationModel()
        {
            // When Type matches one of the language constants, compared without case, or Sql is
            // not blank, the query text moves to Code, the old Type becomes Language and Type is
            // set to "Query".
            if (typeof(MasterConstants.CustomActionLanguageTypes).AsDictionary().Any(lt => lt.Value.ToString().ToLower() == Type.ToLower()) || !string.IsNullOrWhiteSpace(Sql))
            {
                Code = Sql;
                Language = Type;
                Type = "Query";
            }
        }
    }
}
