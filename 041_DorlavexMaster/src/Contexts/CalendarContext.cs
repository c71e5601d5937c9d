/*
 * Manages calendars as named records with create, read, update and delete operations, paging
 * through the base Query helper. Create and Update both validate first, requiring the calendar
 * name to be unique among all other calendars.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;
using Shared.Helpers;
using Calendar = Dorlavex.Master.Models.Calendar;

namespace Dorlavex.Master.Contexts
{
    public class CalendarContext : EntityContext<Calendar, Master.Entities.Calendar>, ICalendarContext
    {
        private IMasterEntities MasterEntities { get; }

        public CalendarContext(IMasterEntities masterEntities)
             : base(masterEntities)
        {
            MasterEntities = masterEntities;            
        }

        public void Create(Calendar model)
        {
            Validate(model);

            var entity = new Master.Entities.Calendar();

            MapModelToEntity(model, entity);

            MasterEntities.Calendars.Add(entity);
            MasterEntities.SaveChanges();

            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);

            MasterEntities.Calendars.Remove(entity);
            MasterEntities.SaveChanges();
        }

        /// <summary>
        /// Uses a default PageRequest, so the results follow whatever sort and page size that
        /// default carries.
        /// </summary>
        public IEnumerable<Calendar> GetAll()
        {
            var pageRequest = new PageRequest();
            return GetAll(pageRequest).Results;
        }
        public PageResponse<Calendar> GetAll(PageRequest request)
        {
            // Passes no filter, so the total counts every calendar and only the requested page is
            // mapped to models.
            var response = Query(out var totalRecords, null, request.SortColumn, request.SortDescending, request.Skip, request.Take);
            return new PageResponse<Calendar>(CreateModelsFromEntities(response), totalRecords);
        }

        public Calendar GetByID(int id)
        {
            var calendar = GetEntityByID(id);
            return CreateModelFromEntity(calendar);
        }

        /// <summary>
        /// Unlike GetByID, a missing ID returns null here.
        /// </summary>
        public Calendar FindByID(int id)
        {
            var calendar = MasterEntities.Calendars
                                        .FirstOrDefault(c => c.ID == id);

            return calendar == null
                        ? null
                        : CreateModelFromEntity(calendar);
        }

        public Calendar GetByName(string name)
        {
            // Name matching is exact; a missing name returns null.
            var calendar = MasterEntities.Calendars
                                        .SingleOrDefault(c => c.Name == name);

            return calendar == null
                        ? null
                        : CreateModelFromEntity(calendar);
        }

        public void Update(Calendar model)
        {
            // Validation precedes loading, so a name clash is reported before the existing row is
            // touched.
            Validate(model);

            var entity = GetEntityByID(model.ID);

            MapModelToEntity(model, entity);

            MasterEntities.SaveChanges();
        }

        private void Validate(Calendar model)
        {
            var messages = ValidateModel(model);
            // The calendar's own ID is excluded, so updating a calendar without changing its name
            // is not flagged, e.g. calendar 5 named "UK" passes unless another ID holds "UK".
            if (MasterEntities.Calendars.Any(c => c.ID != model.ID && c.Name == model.Name))
                messages.Add(new Message("Name", "NOT_UNIQUE"));

            if (messages.Any())
                throw new NotValidException(new Report("Calendar", model.ID.ToString(), messages));
        }        
    }
}
