/*
 * Exports a solution template as a downloadable zip archive built from the dashboards, databases,
 * connectors and other items the caller selects. Initialize takes the sync instance from the
 * request's HTTP context before the base setup runs. Create later hands that instance, together
 * with the injected services, to the template generator. Create authorises, generates the template
 * model, serialises it to JSON, sends a metric, then writes the JSON into a zip held in memory and
 * returns it.
 */
using Dorlavex.Controllers;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.Solution;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using Dorlavex.Models.SolutionTemplates;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Web.Mvc;
using System.Web.Routing;
using Shared.Extensions;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class SolutionTemplateController : BaseController
    {
        private DorlavexSync sync;

        public SolutionTemplateController(
            ICalendarContext calendarContext,
            IWorkingDayContext workingDayContext,
            ISendCreateSolutionMetric sendCreateSolutionMetric,
            IProjectValidator projectValidator,
            IConnectorService connectorService,
            IProvenanceHelper provenanceHelper,
            IPostSyncActionService postSyncActionService)
        {
            Calendar = calendarContext;
            WorkingDay = workingDayContext;
            SendCreateSolutionMetric = sendCreateSolutionMetric;
            ProjectValidator = projectValidator;
            ConnectorService = connectorService;
            ProvenanceHelper = provenanceHelper;
            PostSyncActionService = postSyncActionService;
        }

        private IWorkingDayContext WorkingDay { get; }
        private ISendCreateSolutionMetric SendCreateSolutionMetric { get; }
        private ICalendarContext Calendar { get; }
        private IProjectValidator ProjectValidator { get; }
        private IConnectorService ConnectorService { get; }
        private IProvenanceHelper ProvenanceHelper { get; }
        private IPostSyncActionService PostSyncActionService { get; }

        public ActionResult Create(string name, string description, List<int> dashboardIDs, List<int> databaseIDs,
            List<int> favouriteIDs, List<int> integrationIDs, List<int> connectorIDs, List<int> viewIDs, List<int> postSyncActionIDs, List<int> profileIDs, List<int> calendarIDs, List<int> customPeriodTypeIDs)
        {
            try
            {
                AppContext.Master.Solutions.Authorise();

                var solutionGenerator = new SolutionTemplateGenerator(master, sync, AppContext.Cache, Calendar, WorkingDay, ProjectValidator, ConnectorService, ProvenanceHelper, PostSyncActionService);
                var templateDataModel = solutionGenerator.Generate(name, description, dashboardIDs, databaseIDs, favouriteIDs, integrationIDs, viewIDs, postSyncActionIDs, profileIDs, calendarIDs, customPeriodTypeIDs, connectorIDs);
                var templateJson = new SolutionTemplateJsonSerializer().Serialize(templateDataModel);
                SendCreateSolutionMetric.SendCreateHealthCheckMetric(templateDataModel);

                var memory = new MemoryStream();
                // leaveOpen is true, so disposing the archive finalises the zip without closing
                // the memory stream that the File result still has to read.
                using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true, Encoding.UTF8))
                {
                    var entry = archive.CreateEntry("template.json");
                    // Disposing the writer flushes the JSON into the entry before the archive
                    // itself is disposed.
                    using (var entryWriter = new StreamWriter(entry.Open()))
                    {
                        entryWriter.Write(templateJson);
                    }
                }
                // The stream is rewound because writing left its position at the end, and without
                // this the response would be empty.
                memory.Seek(0, SeekOrigin.Begin);

                // The file name is the sanitised template name, an underscore, the version date as
                // fourteen digits in invariant culture, and the .phosln.zip suffix.
                return File(memory, "application/zip", $"{name.WithoutInvalidFileNameChars()}_{templateDataModel.VersionDate.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)}.phosln.zip");
            }
            catch (System.Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        protected override void Initialize(RequestContext requestContext)
        {
            // Initialize runs before the action, so sync is already set when Create passes it to
            // the generator. It is assigned before the base setup runs.
            sync = DorlavexSync.Instance(requestContext.HttpContext);
            base.Initialize(requestContext);
        }
    }
}
