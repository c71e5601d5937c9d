/*
 * Maps moments between the Web API shape and the master CustomPeriod entity, where four properties
 * have different names on each side. Two dictionaries hold the name pairs, one for each direction,
 * and CopyProperties uses them to route each value to its renamed property. The constructor
 * registers the Web API-to-master map with the base class.
 */
using System.Collections.Generic;
using Shared.Extensions;

namespace Dorlavex.Models.Mappers
{
    public class MomentMapper : WebApiToMasterMapper<WebApi.Moment, Master.CustomPeriod>
    {
        /// <summary>
        /// Keys are Web API names and values are master names. For example, Start is written to
        /// StartAt. This must stay the exact inverse of the map below.
        /// </summary>
        public static readonly Dictionary<string, string> WEB_API_TO_MASTER_PROPERTIES_MAP = new Dictionary<string, string>
        {
            {"Start", "StartAt"},
            {"End", "EndAt"},
            {"Year", "CustomYear"},
            {"PeriodTypeID", "CustomPeriodTypeID"}
        };

        /// <summary>
        /// Reverse of the map above. A new renamed property needs an entry in both maps, or it will
        /// only map in one direction.
        /// </summary>
        public static readonly Dictionary<string, string> MASTER_TO_WEB_API_PROPERTIES_MAP = new Dictionary<string, string>
        {
            {"StartAt", "Start"},
            {"EndAt", "End"},
            {"CustomYear", "Year"},
            {"CustomPeriodTypeID", "PeriodTypeID"}
        };


        public MomentMapper()
        {
            // Makes the rename map available to the base class's own Web API-to-master copying.
            WebApiToMasterPropertiesMap = WEB_API_TO_MASTER_PROPERTIES_MAP;
        }

        public override WebApi.Moment MasterToWebApi(Master.CustomPeriod masterModel, List<string> includes = null)
        {
            var output = new WebApi.Moment();
            output.CopyProperties(masterModel, modelToEntityPropertiesMap: MASTER_TO_WEB_API_PROPERTIES_MAP);
            return output;
        }

        public override Master.CustomPeriod WebApiToMaster(WebApi.Moment apiModel, List<string> properties = null)
        {
            var output = new Master.CustomPeriod();
            // The optional property list is passed as includeProperties, which limits which
            // properties are copied, and the renames still apply.
            output.CopyProperties(apiModel, includeProperties: properties, modelToEntityPropertiesMap: WEB_API_TO_MASTER_PROPERTIES_MAP);
            return output;
        }
    }
}
