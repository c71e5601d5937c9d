/*
 * Exposes HTTP endpoints to create, read and cancel rebate calculations, and each endpoint first
 * records the hit through DorlavexLogger. Creating a calculation stores it and then hands it to
 * the injected IRebates to queue a background run. Cancelling stops the project's background job,
 * marks the calculation cancelled at rebate or project level, and clears the project's stored job
 * ID. Reads pass straight through to the AppContext.Rebates repositories.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using System.Web.Http;
using Dorlavex.Loggers;
using Dorlavex.Models.Hangfire.Rebates;
using Dorlavex.Rebates.Models;
using NLog;

namespace Dorlavex.Controllers.API.Rebates
{
    [RoutePrefix("rebates/api/calculations")]
    public class CalculationsController : BaseApiController
    {
        // ReSharper disable once InconsistentNaming
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The injected IRebates is used only by Post to queue runs, while Cancel stops jobs
        /// through the static CancelCalculation instead.
        /// </summary>
        public CalculationsController(IRebates hangfireRebates) 
        {
            HangfireRebates = hangfireRebates;
        }

        private IRebates HangfireRebates { get; }

        [HttpPost]
        [Route("{calculationID}/cancel")]
        public void Cancel(int calculationID, int rebateID = 0)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            // A rebateID of 0, which is the default when the request leaves it out, cancels the
            // whole project's calculation. Any other value cancels only that rebate's calculation.
            var rebateLevel = (rebateID != 0);
            var calculation = AppContext.Rebates.Calculation.GetByID(calculationID);
            var project = AppContext.Rebates.Project.GetByCalculationID(calculationID);
            
            // This reads the project's JobID, so it has to run before JobID is cleared further
            // down.
            Dorlavex.Models.Hangfire.Rebates.Rebates.CancelCalculation(project.JobID);
            
            // The status is set on the loaded object before the level-specific cancel call, and
            // that call receives this same object.
            calculation.Status = CalculationStatus.Cancelled;
            
            if (rebateLevel)
            {
                AppContext.Rebates.Calculation.CancelRebateLevelCalculation(calculation,rebateID);    
            }
            else
            {
                AppContext.Rebates.Calculation.CancelProjectLevelCalculation(calculation);
            }
            
            // Clearing JobID and saving the project records that it no longer has a running
            // background job.
            project.JobID = null;
            AppContext.Rebates.Project.Update(project, false, false);
        }

        [HttpGet]
        [Route("~/rebates/api/calculations/{id}")]
        public Calculation Get(int id)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            return AppContext.Rebates.Calculation.GetByID(id);
        }

        [HttpGet]
        [Route("~/rebates/api/projects/{projectID}/latest-unposted")]
        public Calculation GetLatestUnposted(int projectID)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            return AppContext.Rebates.Calculation.GetLatestUnposted(projectID);
        }

        [HttpPost]
        public Calculation Post(Calculation calculation, bool acceptWarnings = false)
        {
            Logger.Info("Post calculation: /rebates/api/calculations");
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            // Create must run first because the queued run and the final GetByID both use
            // calculation.ID afterwards. The caller's acceptWarnings flag and the running product
            // version are passed through to Create.
            AppContext.Rebates.Calculation.Create(calculation, acceptWarnings, AppVersion);
            HangfireRebates.QueueRunCalculation(AppContext, calculation);
            return AppContext.Rebates.Calculation.GetByID(calculation.ID);
        }

        /// <summary>
        /// Read from the executing assembly's file version info, and fetched again on every access.
        /// </summary>
        string AppVersion => FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
    }
}
