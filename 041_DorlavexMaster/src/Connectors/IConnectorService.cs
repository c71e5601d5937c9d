/*
 * Connector service keyed by plain int IDs. Adding and updating a connector return a Result
 * wrapping a response DTO. The parameter operations (add, update, delete, import, promote, demote)
 * and the user update return nothing.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Master.Connectors.Configuration;
using Dorlavex.Master.Connectors.Edit;

namespace Dorlavex.Master.Connectors
{
    public interface IConnectorService
    {
        Result<ConnectorResponseDto> AddConnector(ConnectorRequestDto dto);

        Result<ConnectorResponseDto> UpdateConnector(int connectorId, ConnectorRequestDto dto);

        /// <summary>
        /// Returns the DTO directly, not wrapped in a Result.
        /// </summary>
        ConnectorForEditingDTO GetForEditing(int connectorId);

        void AddParameter(int connectorId, ConnectorParameterDto dto);

        void UpdateParameter(int connectorId, int parameterId, ConnectorParameterDto dto);

        void DeleteParameter(int connectorId, int parameterId);

        void ImportParameters(int connectorId, IEnumerable<ConnectorParameterDto> dtos);

        void PromoteParameter(int connectorId, int parameterId);

        void DemoteParameter(int connectorId, int parameterId);

        /// <summary>
        /// Takes GlobalIdentifier values rather than int user IDs.
        /// </summary>
        void UpdateUsers(int connectorId, IEnumerable<GlobalIdentifier> userIds);
    }
}
