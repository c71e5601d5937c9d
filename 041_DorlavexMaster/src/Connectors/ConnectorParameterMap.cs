using Dorlavex.Master.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Database;
using Shared.Extensions;

namespace Dorlavex.Master.Connectors
{
    /// <summary>
    /// Provides mappings between Connector Parameter domain and DTO entities.
    /// </summary>
    public static class ConnectorParameterMap
    {
        /// <summary>
        /// Takes a parameters .json file and converts it to a ConnectorParameterCollection.
        /// </summary>
        /// <param name="jsonParameters"></param>
        /// <returns></returns>
        public static Result<ConnectorParameterCollection> ToModel(string jsonParameters)
        {
            // A malformed or non-object JSON string is caught here and returned as a failure
            // instead of throwing.
            var jsonObject = Result.Try(
                () => JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonParameters));

            // A null result from the deserializer, which happens for the text "null", is not
            // checked before the dictionary overload runs.
            return jsonObject.IsFailure
                ? jsonObject.ConvertFailure<ConnectorParameterCollection>()
                : jsonObject.Value.ToModel();
        }

        /// <summary>
        /// Takes a dictionary of string objects and converts it to ConnectorParameterCollection model.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static Result<ConnectorParameterCollection> ToModel(this Dictionary<string, object> parameters)
        {
            // Every value becomes a Text parameter, because the dictionary holds no type
            // information.
            var collection = new ConnectorParameterCollection();
            foreach (var parameter in parameters)
            {
                // The first parameter that fails to convert or add stops the loop and discards the
                // whole collection.
                try
                {
                    var parameterName = (ConnectorParameterName)parameter.Key;
                    // We don't convert configuration
                    if (parameterName == WellKnownParameterNames.CONFIGURATION)
                    {
                        // The configuration entry is skipped, so it never becomes a parameter in
                        // the collection.
                        continue;
                    }

                    // A null value here throws on ToString, and the catch turns that into a
                    // failure.
                    collection.Add(new ConnectorParameter(parameterName, parameter.Value.ToString(), ConnectorParameterType.Text));
                }
                catch (Exception ex)
                {
                    return Result.Failure<ConnectorParameterCollection>(ex.Message);
                }
            }

            return collection;
        }

        /// <summary>
        /// Takes a collection of database DTO ConnectorParameters and outputs a single ConnectorParameterCollection.
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public static Result<ConnectorParameterCollection> ToModel(this IEnumerable<EFConnectorParameter> dtos)
        {
            // The query is deferred, so a failure in dto.ToModel is raised inside the Result.Try
            // below and returned as a failure.
            var parameters = dtos.OrderBy(dto => dto.Sequence).Select(dto => dto.ToModel());
            var collection = new ConnectorParameterCollection();

            // Parameters are added in Sequence order, so the collection keeps the stored ordering.
            return Result.Try(() =>
                    {
                        foreach (var parameter in parameters)
                        {
                            collection.Add(parameter);
                        }
                    })
                    .Map(() => collection);
        }

        public static ConnectorParameter ToModel(this EFConnectorParameter dto)
        {
            // An unrecognised stored type string falls back to Text.
            return new ConnectorParameter(
                (ConnectorParameterId)dto.ID,
                (ConnectorParameterName)dto.Name,
                dto.Value,
                dto.Type.GetEnumValue<ConnectorParameterType>() ?? ConnectorParameterType.Text);
        }

        /// <summary>
        /// Builds a new collection in which only parameters of the given type have their value
        /// blanked; all others are copied unchanged.
        /// </summary>
        public static ConnectorParameterCollection Sanitise(this ConnectorParameterCollection parameters, ConnectorParameterType parameterType)
        {
            var sanitised = new ConnectorParameterCollection();
            foreach (var p in parameters)
            {
                sanitised.Add(p.Type == parameterType
                    ? p.Sanitise()
                    : new ConnectorParameter(
                        p.ID,
                        p.Name,
                        p.Value,
                        p.Type));
            }

            return sanitised;
        }

        public static ConnectorParameter Sanitise(this ConnectorParameter parameter)
        {
            // A new instance is returned, so the original parameter keeps its value.
            return new ConnectorParameter(
                parameter.ID,
                parameter.Name,
                string.Empty,
                parameter.Type);
        }

        public static void UpdateDTO(this ConnectorParameter parameter, ConnectorId connectorId, int sequence, EFConnectorParameter dto)
        {
            // A secret with a null or empty value leaves a stored value untouched, so a blanked
            // secret coming back does not wipe it; a new record takes the value as given.
            var shouldUpdateValue = parameter.Type != ConnectorParameterType.Secret || !string.IsNullOrEmpty(parameter.Value) || dto.ID == 0;

            dto.ConnectorID = connectorId.Value;
            dto.Sequence = sequence;
            dto.Name = parameter.Name.Value;
            if (shouldUpdateValue)
            {
                dto.Value = parameter.Value;
            }

            dto.Type = parameter.Type.GetDescription();
        }
    }
}
