/*
 * Base class for mapping between a web API model and a master model. Subclasses supply the
 * single-item conversions in both directions and may fill WebApiToMasterPropertiesMap to rename
 * API properties. The base class provides list mapping, property copying and lookup of the master
 * property behind an API name.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorlavex.Models.Mappers
{
    /// <remarks>Prefixing with "WebApi" as may need a different mapped from other API types</remarks>
    public abstract class WebApiToMasterMapper<ApiType, MasterType>
    {
        /// <summary>A way to translate the property names from api property name to Master Model property names</summary>
        public Dictionary<string, string> WebApiToMasterPropertiesMap { get; protected set; }

        public void CopyWebApiPropertiesToMaster(ApiType apiModel, MasterType masterModel, List<string> properties = null)
        {
            masterModel.CopyProperties(apiModel, properties, null, WebApiToMasterPropertiesMap);
        }

        public IEnumerable<ApiType> MasterToWebApiMany(IEnumerable<MasterType> masterModels, List<string> includes = null)
        {
            // ToList materialises the input, but Select stays lazy, so items are mapped only when
            // the result is enumerated and again on each re-enumeration; WebApiToMasterMany works
            // the same way.
            return masterModels.ToList().Select((m) => MasterToWebApi(m, includes));
        }

        public abstract ApiType MasterToWebApi(MasterType masterModel, List<string> includes = null);

        public IEnumerable<MasterType> WebApiToMasterMany(IEnumerable<ApiType> apiModels)
        {
            return apiModels.ToList().Select((m) => WebApiToMaster(m));
        }

        public string WebApiToMasterColumnName(string apiColumn)
        {
            var property = WebApiToMasterProperty(apiColumn);

            if (property == null)
            {
                throw new ArgumentException(Language.PropertyDoesNotExist);
            }

            return property.Name;
        }

        public PropertyInfo WebApiToMasterProperty(string apiPropName)
        {
            //if the property is mapped, translate the name
            var masterPropName = apiPropName;
            if (WebApiToMasterPropertiesMap != null && WebApiToMasterPropertiesMap.ContainsKey(apiPropName))
            {
                masterPropName = WebApiToMasterPropertiesMap[apiPropName];
            }

            // Matching ignores case after renaming, e.g. with a map entry startDate to StartAt,
            // "startDate" finds StartAt. SingleOrDefault throws if two properties differ only in
            // case, and null means no match.
            var masterProp = typeof (MasterType).GetProperties().SingleOrDefault(p => p.Name.ToLower() == masterPropName.ToLower());
            return masterProp;
        }

        public abstract MasterType WebApiToMaster(ApiType apiModel, List<string> properties = null);
    }
}
