/*
 * Finds where working-day calendars are used. For each database's latest project, every stream's
 * budget data items split by working days are checked against the requested calendar IDs, and each
 * match yields one CalendarUsageDetails row. Results are produced lazily with yield return, so the
 * repository and project lookups run only as the caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Constants;
using Dorlavex.Master.Contexts;
using Shared.Exceptions;

namespace Dorlavex.Master.Helpers.Calendars
{
	public class CalendarUsageDetails
	{
		public int CalendarID { get; set; }
		public string CalendarName { get; set; }
		public int DatabaseID { get; set; }
		public string DatabaseName { get; set; }
		public int StreamID { get; set; }
		public string StreamName { get; set; }
		public int DataItemID { get; set; }
		public string DataItemName { get; set; }
	}

	public class CalendarUsageProvider : ICalendarUsageProvider
	{
        public CalendarUsageProvider(IDatabaseRepository databaseRepository, IVersionContext versionContext)
		{
			DatabaseRepository = databaseRepository;
			VersionContext = versionContext;
		}

		private IDatabaseRepository DatabaseRepository { get; }

		private IVersionContext VersionContext { get; }

		public IEnumerable<CalendarUsageDetails> GetCalendarUsage(IEnumerable<int> calendarIDs)
		{
			var databases = DatabaseRepository.GetAll_Mini();
			foreach (var database in databases)
			{
				Models.Project.IProject project = null;
				try
				{
					project = VersionContext.GetLatestProjectForDatabase(database.ID);
				}
				catch (NotFoundException)
				{
					// A database without a project is skipped instead of ending the whole scan.
					continue;
				}

				foreach (var stream in project.Streams)
				{
                    foreach (var projectDataItem in stream.DataItems.Where(dataItem => dataItem.asBudgetItem == true && dataItem.budgetSplitType == BudgetSplitType.WorkingDays))
					{
						// calendarIDs is enumerated again for every qualifying data item. A
						// repeated ID yields a repeated row, and an empty list yields nothing.
						foreach (var calendarId in calendarIDs)
						{
							// A data item with a null calendar ID never matches, so .Value below
							// is read only on a non-null ID.
							if (projectDataItem.workingDayCalendarID == calendarId)
							{
								yield return new CalendarUsageDetails
								{
									CalendarID = projectDataItem.workingDayCalendarID.Value,
									CalendarName = projectDataItem.workingDayCalendarName,
									DatabaseID = database.ID,
									DatabaseName = database.Title,
									StreamID = stream.ID,
									StreamName = stream.Name,
									DataItemID = projectDataItem.id,
									DataItemName = projectDataItem.name
								};
							}
						}
					}
				}
			}
		}
	}
}
