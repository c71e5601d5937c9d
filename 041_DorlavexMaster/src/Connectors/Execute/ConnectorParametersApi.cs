/*
 * Gives custom actions read and write access to a connector's parameters through IParametersAPI.
 * Reads see the stored parameters, loaded lazily from the repository, overlaid with the additional
 * parameters supplied for this run; an additional value wins on a name clash. Writes go to the
 * additional parameter when one has that name. Otherwise they update the stored parameter and also
 * write through to the repository. After a write the merged cache is cleared, so the next read
 * rebuilds it.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.SharedModels.CustomActions;

namespace Dorlavex.Master.Connectors.Execute;

internal class ConnectorParametersApi : IParametersAPI
{
    private readonly IConnectorRepository _repository;
    private readonly ConnectorId _id;
    private ConnectorParameterCollection _storedParameters;
    private readonly ConnectorParameterCollection _additionalParameters;
    private ConnectorParameterCollection _allParameters;

    public ConnectorParametersApi(IConnectorRepository repository, ConnectorId id, ConnectorParameterCollection additionalParameters)
    {
        if (repository is null)
        {
            throw new ArgumentNullException(nameof(repository), "Connector Repository cannot be null.");
        }

        if (additionalParameters is null)
        {
            throw new ArgumentNullException(nameof(additionalParameters), "Additional parameters collection cannot be null.");
        }

        _repository = repository;
        _id = id;
        _additionalParameters = additionalParameters;
    }

    /// <summary>
    /// Loaded at most once per instance; a failed repository lookup becomes an empty collection, so
    /// a missing connector reads as having no parameters rather than throwing.
    /// </summary>
    private ConnectorParameterCollection StoredParameters =>
        _storedParameters ??= _repository.GetForEditing(_id)
            .Map(connector => connector.Parameters)
            .OnFailureCompensate(() => new ConnectorParameterCollection())
            .Value;

    private ConnectorParameterCollection AllParameters
    {
        get
        {
            if (_allParameters is null)
            {
                // Cloned so that merging in additional parameters leaves the stored collection,
                // which Set also updates, unchanged.
                _allParameters = StoredParameters.Clone();
                foreach (var parameter in _additionalParameters)
                {
                    // AddOrUpdate lets an additional parameter replace a stored one of the same
                    // name.
                    _allParameters.AddOrUpdate(parameter);
                }
            }

            return _allParameters;
        }
    }

    public string Get(string parameterName)
    {
        try
        {
            // The explicit conversion can throw for a name that fails validation; the catch turns
            // that into null, the same as for an unknown name.
            var name = (ConnectorParameterName) parameterName;
            return AllParameters.ContainsKey(name) ? AllParameters[name].Value : null;
        }
        catch
        {
            // Invalid parameter names will be rejected on a base level
            return null;
        }
    }

    public TypedParameterDTO GetTypedParameter(string parameterName)
    {
        try
        {
            // A null lookup result and any exception from the name conversion or the indexer both
            // end in a null return.
            var parameter = AllParameters[(ConnectorParameterName)parameterName];
            if (parameter is null)
            {
                return null;
            }

            return new TypedParameterDTO { Type = GetTypedParameterType(parameter.Type), Value = parameter.Value };
        }
        catch
        {
            // Invalid parameter names will be rejected on a base level
            return null;
        }
    }

    /// <summary>
    /// Secret and Private map to their own names; every other parameter type is reported as Text.
    /// </summary>
    private string GetTypedParameterType(ConnectorParameterType parameterType) =>
        parameterType switch
        {
            ConnectorParameterType.Secret => nameof(TypedParameterType.Secret),
            ConnectorParameterType.Private => nameof(TypedParameterType.Private),
            _ => nameof(TypedParameterType.Text)
        };

    public void Set(string parameterName, dynamic parameterValue)
    {
        ConnectorParameterName name;
        try
        {
            name = (ConnectorParameterName) parameterName;
        }
        catch
        {
            // Invalid parameter names will be rejected on a base level
            throw new InvalidOperationException($"'{parameterName}' is not a valid parameter name.");
        }

        // Writes favour additional parameters just as reads do, so a name present in both
        // collections changes only the run-local value and nothing is persisted.
        if (_additionalParameters.ContainsKey(name))
        {
            var parameter = _additionalParameters[name];
            parameter.Value = parameterValue;
        }
        else
        {
            var parameter = StoredParameters[name];
            parameter.Value = parameterValue;

            // The repository receives the value's ToString form, while the in-memory stored
            // parameter keeps the dynamic value itself.
            _repository.UpsertParameterValue(_id, name, parameterValue.ToString());
        }

        // Additional parameters / parameters cache should be cleared now
        _allParameters = null;
    }
}
