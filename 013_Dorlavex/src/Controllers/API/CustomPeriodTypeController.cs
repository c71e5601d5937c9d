/*
 * Serves one GET under api/custom-period-types that returns every custom period type, ordered by
 * name, each with its periods. Access is requested through the authorisation requestor before any
 * data is read. Each type's periods are then loaded from the period context and copied into nested
 * resource objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.SharedModels;
using Shared.Web.ActionFilters;

namespace Dorlavex.Controllers.API
{
	[Route("api/custom-period-types")]
	[OperationNaming]
	public class CustomPeriodTypeController : ApiController
    {
        /// <summary>
        /// Transport shape for one period, copied field by field from the stored period.
        /// </summary>
        public class CustomPeriod
        {
            public int CustomYear { get; set; }
            public System.DateTime EndAt { get; set; }
            public string Name { get; set; }
            public System.DateTime StartAt { get; set; }
        }

        public class CustomPeriodTypeResource
        {
            public IEnumerable<CustomPeriod> CustomPeriods { get; set; }
            public int ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// The three dependencies are injected and kept read-only; the period type context is held
        /// under the name CustomPeriodType.
        /// </summary>
        public CustomPeriodTypeController(ICustomPeriodTypeContext customPeriodTypeContext, ICustomPeriodContext customPeriodContext, IAuthorisationRequestor authorisationRequestor)
        {
            CustomPeriodType = customPeriodTypeContext;
            CustomPeriodContext = customPeriodContext;
            AuthorisationRequestor = authorisationRequestor;
        }
        
        private ICustomPeriodTypeContext CustomPeriodType { get; }
        private ICustomPeriodContext CustomPeriodContext { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        [HttpGet]
        [LegacyExceptionFilter]
        public List<CustomPeriodTypeResource> GetAll()
        {
            // Administer rights on CustomPeriodTypes are requested before anything is loaded.
            AuthorisationRequestor.CanAdminister("CustomPeriodTypes");
            var customPeriodTypesModel = new List<CustomPeriodTypeResource>();
            var periodTypes = CustomPeriodType.GetAll().OrderBy(periodType => periodType.Name);
            foreach (var customPeriodType in periodTypes)
            {
                // Runs one query per period type, and ToList materialises the periods so each
                // resource holds a complete nested list.
                var periods = CustomPeriodContext.GetAllForPeriodType(customPeriodType.ID).ToList();
                customPeriodTypesModel.Add(new CustomPeriodTypeResource
                {
                    ID = customPeriodType.ID,
                    Name = customPeriodType.Name,
                    CustomPeriods = periods.Select(c => new CustomPeriod { Name = c.Name, StartAt = c.StartAt, EndAt = c.EndAt, CustomYear = c.CustomYear }).ToList(),
                });
            }

            return customPeriodTypesModel;
        }
    }
}
