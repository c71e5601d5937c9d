using System;
using System.Collections.Generic;
using System.Data;
using Dorlavex.QueryModels;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Helpers.CustomAction
{
    public interface IQueryDataProvider
    {
        /// <summary>
        /// Gets the database ID parameter has been set to or 0 if it hasn't been set.
        /// </summary>
        int DatabaseID { get; }

        /// <summary>
        /// Gets the data end moment parameter value
        /// </summary>
        DateTime DataEndMoment { get; }

        /// <summary>
        /// Gets the data start moment parameter value.
        /// </summary>
        DateTime DataStartMoment { get; }

        DataTable DataToIntegrate { get; }

        QueryXml QueryXml { get; }

        /// <summary>
        /// Sets the property values from the defined parameters and their supplied values.
        /// DatabaseID stays 0 until it is set.
        /// </summary>
        void RequireAsProperties(IEnumerable<Parameter> definedParameters, IDictionary<string, string> parameterValues);
    }
}
