/*
 * Connector persistence built on CSharpFunctionalExtensions Result values, so failures can be
 * reported in the returned value. Connectors are loaded for editing or for configuration by
 * ConnectorId. Listings are returned as IQueryable, so callers can compose further filtering
 * before execution.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Connectors.Configuration;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Connectors
{
    public interface IConnectorRepository
    {
        Result<ConnectorForEditing> GetForEditing(ConnectorId id);
        Result Save(ConnectorForEditing connector);
        Result UpsertParameterValue(ConnectorId id, ConnectorParameterName name, string value);
        IQueryable<ConnectorSummaryDto> GetAll();
        IQueryable<ConnectorSummaryDto> GetAllForUser(int userId);
        Result<ConnectorForConfiguration> GetForConfiguration(ConnectorId id);
        /// <summary>
        /// Saving a configuration also takes the requestor who made the change, whereas the editing
        /// save does not.
        /// </summary>
        Result Save(ConnectorForConfiguration connector, IAuthorisationRequestor modifiedBy);
    }
}
