using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Master.Connectors.Migrate;

/// <summary>
/// Fills in parameters for a connector that has none by copying them from the latest stored
/// version, then saves the connector.
/// </summary>
public class MigrationService
{
    private readonly IConnectorRepository _repository;
    private readonly IDorlavexConnectVersionContext _versionContext;

    public MigrationService(IConnectorRepository repository, IDorlavexConnectVersionContext versionContext)
    {
        _repository = repository;
        _versionContext = versionContext;
    }

    public Result Migrate(ConnectorId id)
    {
        // Get the connector from the repository
        var connectorResult = _repository.GetForEditing(id);

        // If something has gone wrong in the repo get, then we are done
        if (connectorResult.IsFailure)
        {
            // A failed load is passed through unchanged, so the caller sees the repository's own
            // error.
            return connectorResult;
        }

        var connector = connectorResult.Value;

        // If the connector already has parameters, then we are done
        if (connector.Parameters.Any())
        {
            // A connector that already has any parameter is left untouched, so running this again
            // never overwrites edited values.
            return Result.Success();
        }

        var version = _versionContext.GetLatestForDorlavexConnectOrDefault(id.Value);
        if (version is null)
        {
            return Result.Failure($"Latest version for Connector with ID {id} could not be found.");
        }

        // The save only runs if the version's parameters map to a model; a mapping failure returns
        // without saving.
        return ConnectorParameterMap.ToModel(version.Parameters)
            .Tap(parameters => connector.Parameters = parameters)
            .Bind(_ => _repository.Save(connector));
    }
}
