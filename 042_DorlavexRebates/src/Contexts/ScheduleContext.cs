/*
 * Creates, reads, updates and deletes rebate schedules. It converts between the Schedule model and
 * the RBTSchedule entity using the inherited EntityContext mapping plus the overrides here, which
 * turn integer columns into enums and back. Each schedule also owns a list of database IDs, stored
 * as RBTScheduleDatabaseBuild rows. These rows are written only after the schedule itself is
 * saved, because they need its generated ID. Create links the new schedule to a setup row, while
 * Update replaces the whole database list rather than merging it.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Models;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Rebates.Contexts
{
    public class ScheduleContext : EntityContext<Schedule, RBTSchedule>
    {
        internal ScheduleContext(RebatesContext rebates) : base(rebates)
        {
        }

        /// <summary>
        /// Saves the schedule first, then its database list, and finally copies the generated key
        /// back to model.ID so the caller can read it.
        /// </summary>
        public void Create(Schedule model, int projectID)
        {
            Validate(model);

            var entity = new RBTSchedule();

            var project = Rebates.Entities.RBTSetups.Find(projectID);

            MapModelToEntity(model, entity);

            Rebates.Entities.RBTSchedules.Add(entity);

            // entity.ID has no store value until SaveChanges runs, so the project is linked through
            // the navigation property and Entity Framework sets the key when the insert completes.
            project.RBTSchedule = entity;

            Rebates.Entities.SaveChanges(true);

            // A null or empty list adds no build rows, so Create then needs no second save.
            if (model.ScheduleDatabaseBuild != null && model.ScheduleDatabaseBuild.Any())
            {
                CreateScheduleDatabase(entity.ID, model.ScheduleDatabaseBuild);
            }
            

            model.ID = entity.ID;
        }

        /// <summary>
        /// A missing setup is ignored rather than reported, and a setup with no ScheduleID leaves
        /// nothing to remove.
        /// </summary>
        public void DeleteForProject(int projectID)
        {
            var project = Rebates.Entities.RBTSetups.Find(projectID);

            if (project == null) return;
            if (project.ScheduleID != null)
            {
                var schedule = GetEntityByID(project.ScheduleID);
                Rebates.Entities.RBTSchedules.Remove(schedule);
                Rebates.Entities.SaveChanges(true);
            }
        }

        public Schedule GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Returns null when the setup has no schedule, instead of failing the way a lookup by a
        /// missing ID would in GetEntityByID.
        /// </summary>
        public Schedule GetByProjectID(int projectID)
        {
            var project = Rebates.Project.FindEntityByID(projectID);
            if (project.ScheduleID != null)
            {
                var entity = GetEntityByID(project.ScheduleID);
                return CreateModelFromEntity(entity);
            }
            return null;

        }

        public void Update(Schedule model)
        {
            var entity = GetEntityByID(model.ID);

            Validate(model);

            MapModelToEntity(model, entity);

            Rebates.Entities.SaveChanges(true);

            // Runs after the schedule save and replaces the build rows rather than merging them,
            // so passing a null list clears them all.
            UpdateScheduleDatabase(entity.ID, model.ScheduleDatabaseBuild);
        }

        internal override void MapEntityToModel(RBTSchedule entity, Schedule model)
        {
            base.MapEntityToModel(entity, model);

            model.CalculationDate = (CalculationDate)entity.CalculationDate;
            model.PostCalculationAction = (PostCalculationAction)entity.PostCalculationAction;
            model.Frequency = (ScheduleFrequency)entity.Frequency;
            // Build rows whose DatabaseId is null are dropped, so the model's list can be shorter
            // than the number of stored rows.
            model.ScheduleDatabaseBuild = entity.RBTScheduleDatabaseBuilds
                .Where(sdb => sdb.DatabaseId != null).Select(sdb=>sdb.DatabaseId.Value).ToList();
            model.Selection = (ScheduleSelection)entity.Selection;
            model.TransactionRange = (TransactionRange)entity.TransactionRange;
            // The offset types are nullable, so a null column stays null instead of being cast to
            // an enum value.
            model.TransactionEndOffsetType = (TransactionOffsetType?)entity.TransactionEndOffsetType;
            model.TransactionStartOffsetType = (TransactionOffsetType?)entity.TransactionStartOffsetType;
        }

        internal override void MapModelToEntity(Schedule model, RBTSchedule entity)
        {
            base.MapModelToEntity(model, entity);

            // Enums are stored as their integer values, and the casts in MapEntityToModel turn
            // them back into enums.
            entity.CalculationDate = (int)model.CalculationDate;
            entity.Frequency = (int)model.Frequency;
            entity.PostCalculationAction = (int)model.PostCalculationAction;
            entity.Selection = (int)model.Selection;
            entity.TransactionRange = (int)model.TransactionRange;
            entity.TransactionEndOffsetType = (int?)model.TransactionEndOffsetType;
            entity.TransactionStartOffsetType = (int?)model.TransactionStartOffsetType;
        }

        /// <summary>
        /// Gathers every message from ValidateModel and throws once, so the caller sees all
        /// problems together in one NotValidException.
        /// </summary>
        private void Validate(Schedule model)
        {
            var messages = ValidateModel(model);

            if (messages.Any())
            {
                throw new NotValidException(new Report
                {
                    Type = "Bracket",
                    Name = model.ID.ToString(),
                    Messages = messages
                });
            }
        }



        /// <summary>
        /// Adds one build row per entry, duplicates included, and writes them all with a single
        /// SaveChanges after the loop.
        /// </summary>
        private void CreateScheduleDatabase(int scheduleID, List<int> databases)
        {
            foreach (var database in databases)
            {
                var scheduleDB = new RBTScheduleDatabaseBuild()
                {
                    ScheduleID = scheduleID,
                    DatabaseId = database
                };

                Rebates.Entities.RBTScheduleDatabaseBuilds.Add(scheduleDB);
            }

            Rebates.Entities.SaveChanges(true);
        }

        private void UpdateScheduleDatabase(int scheduleID, List<int> databases)
        {
            // Existing rows are deleted and saved before new ones are added, so after Update the
            // rows match the passed list exactly; this takes two separate saves.
            var existingScheduleDB = Rebates.Entities.RBTScheduleDatabaseBuilds.Where(sdb => sdb.ScheduleID == scheduleID);
            Rebates.Entities.RBTScheduleDatabaseBuilds.RemoveRange(existingScheduleDB);
            Rebates.Entities.SaveChanges(true);

            if (databases != null)
            {
                CreateScheduleDatabase(scheduleID, databases);
            }
        }
    }
}
