/*
 * Stores and edits the connector records in the master database, turning EF entities into models
 * and back. Create and Update validate the model first, then save, and turn a database update
 * failure into a name-uniqueness validation error. Clone copies a record under a fresh name inside
 * one transaction, carrying over its latest version and its connector parameters. Schedule changes
 * are stored as JSON with a recomputed next run time. Validation includes a check across every
 * scheduled record for schedules that trigger each other in an infinite loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Dorlavex.Master.Connections;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.DorlavexConnect;
using Dorlavex.Master.Models;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.EF.Entities.DbContextWrappers;
using Shared.Exceptions;
using Shared.Models;
using Shared.Transactions;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Edit;
using Shared;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;
using ValidationException = System.ComponentModel.DataAnnotations.ValidationException;

namespace Dorlavex.Master.Contexts
{
    internal class DorlavexConnectContext : EntityContext<DorlavexConnect, EFDorlavexConnect>, IDorlavexConnectContext
    {
        private IMasterEntities MasterEntities { get; }
        private IDorlavexConnectVersionContext DorlavexConnectVersionContext { get; }
        private IScheduleHelper ScheduleHelper { get; }
        private IMasterDbContextTransactionManager MasterDbContextTransactionManager { get; }
        private IConnectorRepository ConnectorRepository { get; }

        public DorlavexConnectContext(IMasterEntities masterEntities, IMasterDbContextTransactionManager masterDbContextTransactionManager, IDorlavexConnectVersionContext dorlavexConnectVersionContext, IScheduleHelper scheduleHelper, IConnectorRepository connectorRepository) : base(masterEntities)
        {
            MasterEntities = masterEntities;
            DorlavexConnectVersionContext = dorlavexConnectVersionContext;
            ScheduleHelper = scheduleHelper;
            MasterDbContextTransactionManager = masterDbContextTransactionManager;
            ConnectorRepository = connectorRepository;
        }

        /// <summary>
        /// Validation runs before anything touches the entity set, so an invalid model is never
        /// added.
        /// </summary>
        public void Create(DorlavexConnect model)
        {
            Validate(model);
            var pc = new EFDorlavexConnect();
            MapModelToEntity(model, pc);
            try
            {
                MasterEntities.EFDorlavexConnects.Add(pc);
                MasterEntities.SaveChanges();
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException)
            {
                throw new ValidationException(LanguageResources.Language.NameMustBeUnique);
            }

            // The generated ID is copied back only after SaveChanges, and Clone depends on it to
            // attach the version and parameters to the new record.
            model.ID = pc.ID;
        }

        public DorlavexConnect Clone(int id)
        {
            var cloneModel = CreateModelFromEntity(GetEntityByID(id));
            // The new record, its copied version and its parameters are written inside one
            // transaction, and Commit is reached only after every step has succeeded.
            using (var transaction = MasterDbContextTransactionManager.StartMasterDbContextTransaction())
            {
                // The name is reworked until no stored record has it. For example, "Report"
                // becomes "Report Clone"; if that is taken, it becomes "Report Clone 1", then
                // "Report Clone 2", and so on.
                do
                {
                    cloneModel.Name = GetUniqueNameForClone(cloneModel.Name);
                } while (MasterEntities.EFDorlavexConnects.Any(pc => pc.Name == cloneModel.Name));

                // The clone keeps no solution link, even when the source record had one.
                cloneModel.SolutionID = null;
                cloneModel.SolutionItemIdentifier = null;

                Create(cloneModel);

                // The version is read from the source record's ID, then pointed at the clone's ID
                // and a fixed comment before it is created again.
                var latestVersion = DorlavexConnectVersionContext.GetLatestForDorlavexConnectOrDefault(id);
                if (latestVersion != null)
                {
                    latestVersion.DorlavexConnectID = cloneModel.ID;
                    latestVersion.Comment = LanguageResources.Language.ThisVersionWasClonedFromAnotherDorlavexConnect;
                    DorlavexConnectVersionContext.Create(latestVersion, false);
                }

                // The parameters are read again from the source entity and cloned, then applied to
                // the clone's editable connector, which is looked up by the ID that Create
                // assigned.
                var parameters = GetEntityByID(id).ConnectorParameters.ToModel().Value.Clone();
                var connectorForEditing = ConnectorRepository.GetForEditing((ConnectorId)cloneModel.ID);
                connectorForEditing.Value.UpdateParameters(parameters);
                ConnectorRepository.Save(connectorForEditing.Value);
                transaction.Commit();
            }

            return cloneModel;
        }

        public DorlavexConnect GetByIdOrThrow(int id)
        {
            return CreateModelFromEntity(GetEntityByID(id));
        }

        public IEnumerable<DorlavexConnect> GetAll(PageRequest request = null)
        {
            return CreateModelsFromEntities(MasterEntities.EFDorlavexConnects.ApplyPageRequestSafely(request, "ID"));
        }

        /// <summary>
        /// The selector can filter or order the entity query before the results are turned into
        /// models.
        /// </summary>
        public IEnumerable<DorlavexConnect> GetAll(Func<IQueryable<EFDorlavexConnect>, IQueryable<EFDorlavexConnect>> selector)
        {
            return CreateModelsFromEntities(selector(MasterEntities.EFDorlavexConnects));
        }

        /// <summary>
        /// Only Name and Description are copied onto the stored entity; every other field is left
        /// unchanged.
        /// </summary>
        public void Update(DorlavexConnect model)
        {
            Validate(model);

            var pc = GetEntityByID(model.ID);
            pc.Name = model.Name;
            pc.Description = model.Description;

            try
            {
                MasterEntities.SaveChanges();

            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException)
            {
                throw new ValidationException("Name must be unique.");
            }
        }

        /// <summary>
        /// A null schedule stores null JSON and a null NextRun. Validation runs on the modified
        /// entity before SaveChanges, so a looping or invalid schedule throws before anything is
        /// saved.
        /// </summary>
        public void UpdateScheduleAndNextRun(int connectorId, Schedule schedule)
        {
            var scheduleJson = schedule?.ToJson();
            var dorlavexConnect = GetEntityByID(connectorId);
            dorlavexConnect.Schedule = scheduleJson;
            dorlavexConnect.NextRun = CalculateNextRun(schedule);
            Validate(CreateModelFromEntity(dorlavexConnect));
            MasterEntities.SaveChanges();
        }

        public Schedule GetSchedule(int connectorId)
        {
            return Schedule.FromJson(GetEntityByID(connectorId).Schedule);
        }

        public void Delete(int id)
        {
            var pc = GetEntityByID(id);
            MasterEntities.EFDorlavexConnects.Remove(pc);
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Every ID is looked up before anything is removed. If any ID is missing, nothing is
        /// deleted, and the exception lists all missing IDs, for example "3, 7".
        /// </summary>
        public void Delete(IEnumerable<int> ids)
        {
            var models = ids.Select(id => (id, MasterEntities.EFDorlavexConnects.Find(id))).ToList();
            var missingIds = models.Where(pair => pair.Item2 == null).Select(pair => pair.Item1).ToList();
            if (missingIds.Any())
                throw new NotFoundException(typeof(EFDorlavexConnect), string.Join(", ", missingIds));

            MasterEntities.EFDorlavexConnects.RemoveRange(models.Select(pair => pair.Item2));
            MasterEntities.SaveChanges();
        }

        public DorlavexConnectLoggingMdlc GetLoggingMdlc(int dorlavexConnectId, int version, bool scheduled)
        {
            // The result of this call is discarded; the call is made only for its version lookup,
            // before the logging object is built.
            DorlavexConnectVersionContext.GetByVersionOrThrow(dorlavexConnectId, version);
            var dorlavexConnectName = GetByIdOrThrow(dorlavexConnectId).Name;

            var dorlavexConnectLogging = new DorlavexConnectLoggingMdlc(dorlavexConnectId, scheduled, dorlavexConnectName, version);
            return dorlavexConnectLogging;
        }

        /// <summary>
        /// Field validation messages are joined with newlines into a single exception. Schedule
        /// checks follow only when the model carries non-empty schedule JSON that parses to a
        /// non-null schedule.
        /// </summary>
        private void Validate(DorlavexConnect model)
        {
            var validationMessages = ValidateModel(model);
            if (validationMessages.Any())
                throw new ValidationException(string.Join(Environment.NewLine, (validationMessages.Select(m => m.ToString()))));

            if (string.IsNullOrEmpty(model.Schedule)) return;
            try
            {
                var schedule = Schedule.FromJson(model.Schedule);
                if (schedule == null) return;
                // The loop check compares this record's ID and schedule against every stored
                // record that has a schedule. This loads all records and parses each of their
                // schedules.
                if (schedule.DoesTriggerInfiniteLoop(model.ID, GetAll().Where(dorlavexConnect => !string.IsNullOrEmpty(dorlavexConnect.Schedule))
                    .Select(dorlavexConnect => (dorlavexConnect.ID, Schedule.FromJson(dorlavexConnect.Schedule))).ToList()))
                    throw new ValidationException("Schedule contains an infinite loop.");
            }
            catch (JsonException ex)
            {
                throw new ValidationException("Schedule must be valid", ex);
            }
        }

        private DateTimeOffset? CalculateNextRun(string scheduleJson)
        {
            return CalculateNextRun(Schedule.FromJson(scheduleJson));
        }

        /// <summary>
        /// A null schedule or an empty Frequency yields no next run, and a JsonReaderException from
        /// the helper also yields null rather than an error.
        /// </summary>
        private DateTimeOffset? CalculateNextRun(Schedule schedule)
        {
            try
            {
                if (string.IsNullOrEmpty(schedule?.Frequency))
                    return null;
                return ScheduleHelper.CalculateNextRun(schedule);
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        /// <summary>
        /// Matches a name ending in the localised clone word, optionally followed by a space and a
        /// number; the word is escaped so that regex characters in a translation are taken
        /// literally.
        /// </summary>
        private string GetUniqueNameForClone(string name)
        {
            var cloneSuffixMatch = Regex.Match(name, "^(.*) " + Regex.Escape(LanguageResources.Language.Clone) + "( \\d+)?$");

            if (!cloneSuffixMatch.Success)
                return name + " " + LanguageResources.Language.Clone;

            var rootName = cloneSuffixMatch.Groups[1].Value;
            // With no number present, TryParse leaves the value at 0, so "X Clone" becomes "X
            // Clone 1". The first group is greedy, so "X Clone Clone" gives the root "X Clone" and
            // becomes "X Clone Clone 1".
            int.TryParse(cloneSuffixMatch.Groups[2].Value, out var dorlavexConnectCloneNumber);

            return $"{rootName} {LanguageResources.Language.Clone} {dorlavexConnectCloneNumber + 1}";
        }
    }
}
