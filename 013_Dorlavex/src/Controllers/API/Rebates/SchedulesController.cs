using Dorlavex.Loggers;
using Dorlavex.Rebates.Models;
using System.Web;
using System.Web.Http;

namespace Dorlavex.Controllers.API.Rebates
{
    [RoutePrefix("rebates/api/schedules")]
    public class SchedulesController : BaseApiController
    {
        /// <summary>
        /// Routes take the project ID, not a schedule ID, despite the parameter being called id.
        /// </summary>
        [HttpDelete, Route("~/rebates/api/projects/{id}/schedule")]
        public void Delete(int id)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            AppContext.Rebates.Schedule.DeleteForProject(id);
        }

        /// <summary>
        /// Gets the schedule for the project
        /// </summary>
        /// <param name="id">The project ID to get the Schedule for</param>
        /// <returns>The schedule for the project</returns>
        [HttpGet, Route("~/rebates/api/projects/{id}/schedule")]
        public Schedule GetByID(int id)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            // The project's current schedule is looked up; nothing is returned when it has none.
            var scheduleID = AppContext.Rebates.Project.GetByID(id).ScheduleID;
            return scheduleID.HasValue ? AppContext.Rebates.Schedule.GetByID(scheduleID.Value) : null;
        }

        [HttpPost, Route("~/rebates/api/projects/{id}/schedule")]
        public Schedule Post(int id, [FromBody] Schedule schedule)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            // Reads back by schedule.ID, so Create is expected to set the new ID on the passed
            // object.
            AppContext.Rebates.Schedule.Create(schedule, id);
            return AppContext.Rebates.Schedule.GetByID(schedule.ID);
        }

        /// <summary>
        /// Updates the schedule that the project currently uses.
        /// </summary>
        /// <param name="id">The project ID whose schedule should be updated</param>
        /// <param name="schedule">The schedule data to use in the update</param>
        /// <returns>The updated schedule</returns>
        [HttpPut, Route("~/rebates/api/projects/{id}/schedule")]
        public Schedule Put(int id, [FromBody] Schedule schedule)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            // The body's ID is ignored and replaced by the project's current schedule; throws when
            // the project has no schedule.
            schedule.ID = AppContext.Rebates.Project.GetByID(id).ScheduleID.Value;

            AppContext.Rebates.Schedule.Update(schedule);

            return AppContext.Rebates.Schedule.GetByID(schedule.ID);

        }
    }
}
