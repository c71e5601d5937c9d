/*
 * Handles administration of connectors. It creates connectors from bundle metadata, updates their
 * configuration, and edits their parameters, parameter order and assigned users. Each operation
 * loads the connector through the repository, changes the domain model and saves the whole
 * connector back. Loading goes through private getters that check the administer permission first.
 * Failures are thrown rather than returned: NotFoundException for missing connectors or
 * parameters, NotValidException for rejected parameter changes, and BadRequestException for bad
 * input or failed saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.Connectors.Configuration;
using Dorlavex.Identity;
using Dorlavex.Master.Connectors.Configuration;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Validation;
using System.Text.Json;

namespace Dorlavex.Master.Connectors
{
	public class ConnectorService : IConnectorService
	{
		private readonly IAuthorisationRequestor _authorisationRequestor;
		private readonly IConnectorRepository _repository;
		private readonly IConnectorPermissions _connectorPermissions;
		private readonly IDorlavexConnectMetadataContext _metadataContext;
		private readonly IGlobalIdentifierLookup _globalIdentifierLookup;

		public ConnectorService(IAuthorisationRequestor authorisationRequestor, IConnectorRepository repository,
			IConnectorPermissions connectorPermissions,
			IDorlavexConnectMetadataContext metadataContext,
			IGlobalIdentifierLookup globalIdentifierLookup)
		{
			_authorisationRequestor = authorisationRequestor;
			_repository = repository;
			_connectorPermissions = connectorPermissions;
			_metadataContext = metadataContext;
			_globalIdentifierLookup = globalIdentifierLookup;
		}

		/// <summary>
		/// Throws NotAuthorisedException unless the requestor can administer connectors. Both
		/// private loaders call this before touching the repository.
		/// </summary>
		private void GuardRequests()
		{
			if (!_connectorPermissions.CanAdminister)
			{
				throw new NotAuthorisedException("You are not authorised to view this Connector.");
			}
		}

		/// <summary>
		/// Gated loader for the configuration view. A failed repository lookup becomes a
		/// NotFoundException carrying the repository's error text, so callers get either a value or
		/// an exception.
		/// </summary>
		private ConnectorForConfiguration GetForConfiguration(ConnectorId id)
		{
			GuardRequests();

			var savedConnector = _repository.GetForConfiguration(id);

			if (savedConnector.IsSuccess)
			{
				return savedConnector.Value;
			}

			throw new NotFoundException(savedConnector.Error);
		}

		/// <summary>
		/// Creates a connector seeded from the named bundle. If the bundle has default
		/// configuration, it replaces whatever configuration the request carried. The save passes
		/// no previous version, so no secrets are merged.
		/// </summary>
		public Result<ConnectorResponseDto> AddConnector(ConnectorRequestDto dto)
		{
			var bundle = _metadataContext.GetBundleByName(dto.Bundle)
				?? throw new NotFoundException(typeof(DorlavexConnectBundle), dto.Bundle);
			if (bundle.DefaultConfiguration.Any())
			{
				dto.Configuration = JsonSerializer.Serialize(bundle.DefaultConfiguration);
			}

			var forConfiguration = ConnectorForConfigurationMap.ToModel(dto);

			var result = forConfiguration
				.Bind(c => SaveConnectorForConfigurationChanges(Maybe.None, c));

			if (bundle.DefaultParameters.Any())
			{
				// Loads the new connector again for editing and replaces its whole parameter list
				// with the bundle defaults. It then saves a second time, and a failed save throws
				// BadRequestException.
				forConfiguration.Bind(c => _repository.GetForEditing(c.ID))
					.Tap(c => c.Parameters = ConnectorParameterMap.ToModel(bundle.DefaultParameters).Value)
					.Bind(c => _repository.Save(c))
					.TapError(error => { throw new BadRequestException(error); });
			}

			return result;
		}

		private DorlavexConnectBundle GetBundle(ConnectorForConfiguration connector)
		{
			var bundle = _metadataContext.GetBundleByName(connector.BundleName.Value) ?? throw new NotFoundException(typeof(DorlavexConnectBundle), connector.BundleName.Value);

			return bundle;
		}

		/// <summary>
		/// Existence and permission are checked through the loader before the incoming version is
		/// built from the saved one and the request.
		/// </summary>
		public Result<ConnectorResponseDto> UpdateConnector(int connectorId, ConnectorRequestDto dto)
		{
			var currentVersion = GetForConfiguration(ConnectorId.From(connectorId));

			var incomingVersion = ConnectorForConfigurationMap.AsVersion(currentVersion, dto);

			return SaveConnectorForConfigurationChanges(currentVersion, incomingVersion);
		}

		/// <summary>
		/// Shared save path for add and update. A failed incoming mapping throws before anything is
		/// stored. The response is built from the incoming model, not reloaded from the repository.
		/// </summary>
		private Result<ConnectorResponseDto> SaveConnectorForConfigurationChanges(
			Maybe<ConnectorForConfiguration> latestSavedVersion,
			Result<ConnectorForConfiguration> incomingVersionResult)
		{
			if (incomingVersionResult.IsFailure)
			{
				throw new BadRequestException(incomingVersionResult.Error);
			}

			var incomingVersion = incomingVersionResult.Value;

			//Only carry over previously encrypted token when connector has been edited
			if (latestSavedVersion.HasValue)
			{
				// Secrets are merged only when the incoming configuration is an
				// ApiSyncConfiguration. The saved configuration goes through an as-cast, so a
				// saved configuration of another type arrives as null.
				if (incomingVersion.Configuration is ApiSyncConfiguration configToUpdate)
				{
					configToUpdate.MergeSecretsFrom(latestSavedVersion.Value.Configuration as ApiSyncConfiguration);
				}
			}

			// A save failure throws inside TapError, so reaching the next line means the save
			// succeeded.
			_repository.Save(incomingVersion, _authorisationRequestor)
				.TapError(error => { throw new BadRequestException(error); });


			var responseResult = incomingVersion.ToResponseDto(Maybe.None);

			return responseResult;
		}

		/// <summary>
		/// Parameters of type Secret pass through Sanitise before the model is mapped to the API
		/// DTO using the global identifier lookup.
		/// </summary>
		public ConnectorForEditingDTO GetForEditing(int connectorId)
		{
			var model = GetForEditing(ConnectorId.From(connectorId));
			var sanitisedModel = model.WithParameters(model.Parameters.Sanitise(ConnectorParameterType.Secret));
			return sanitisedModel.ContextToApi(_globalIdentifierLookup);
		}

		private ConnectorForEditing GetForEditing(ConnectorId id)
		{
			GuardRequests();

			var savedConnector = _repository.GetForEditing(id);

			if (savedConnector.IsSuccess)
			{
				return savedConnector.Value;
			}

			throw new NotFoundException(savedConnector.Error);
		}

        /// <summary>
        /// Handler for domain-step failures, which throws NotValidException. Because it throws, the
        /// later TapError in each chain only ever sees save failures.
        /// </summary>
        private Action<MessageCollection> ThrowNotValidExceptionFunc(string id = "")
        {
	        return messageCollection =>
		        throw new NotValidException(nameof(ConnectorParameter), id, messageCollection.Messages);
        }

        /// <summary>
        /// Saves the whole connector and wraps the repository's string error in a
        /// MessageCollection, so it matches the error type of the domain steps.
        /// </summary>
        private Func<ConnectorForEditing, UnitResult<MessageCollection>> SaveParameterFunc()
        {
	        return (parameter) => _repository.Save(parameter).MapError(errorMessage => new MessageCollection(new Message(errorMessage)));
        }

        /// <summary>
        /// Always succeeds. Select is deferred, so HideParameter runs only when a later step
        /// enumerates the sequence.
        /// </summary>
        private Func<IEnumerable<ConnectorParameter>, Result<IEnumerable<ConnectorParameter>, MessageCollection>> HideParametersFunc(ConnectorParameterType parameterType)
        {
	        return parameters => Result.Success<IEnumerable<ConnectorParameter>, MessageCollection>(parameters.Select(p => HideParameter(p, parameterType)));
        }


        public void AddParameter(int connectorId, ConnectorParameterDto dto)
		{
			if (dto == null)
			{
				throw new BadRequestException("Add parameter request contained no parameter information.");
			}

			var connector = GetForEditing(ConnectorId.From(connectorId));

			// A new parameter is mapped with ID 0.
			dto.ToModel(0)
				.Bind(parameter => connector.AddParameter(parameter))
				.TapError(ThrowNotValidExceptionFunc())
				.Bind(SaveParameterFunc())
				.TapError(mc => { throw new BadRequestException(mc.ToString()); });
		}

		public void UpdateParameter(int connectorId, int parameterId, ConnectorParameterDto dto)
		{
			if (dto == null)
			{
				throw new BadRequestException("Update parameter request contained no parameter information.");
			}

			var connector = GetForEditing(ConnectorId.From(connectorId));

			// Existence is checked before the DTO is validated, so an unknown ID gives
			// NotFoundException even for an invalid request.
			if (!connector.Parameters.ContainsId(ConnectorParameterId.From(parameterId)))
			{
				throw new NotFoundException($"The Connector parameter with ID {parameterId} could not be found.");
			}

			dto.ToModel(parameterId)
				.Bind(parameter => connector.UpdateParameter(parameter))
				.TapError(ThrowNotValidExceptionFunc())
				.Bind(SaveParameterFunc())
				.TapError(mc => { throw new BadRequestException(mc.ToString()); });
		}

		public void DeleteParameter(int connectorId, int parameterId)
		{
			var connector = GetForEditing(ConnectorId.From(connectorId));

			var id = ConnectorParameterId.From(parameterId);

			if (!connector.Parameters.ContainsId(id))
			{
				throw new NotFoundException($"The Connector parameter with ID {parameterId} could not be found.");
			}

			connector.DeleteParameter(id)
				.TapError(ThrowNotValidExceptionFunc())
				.Bind(SaveParameterFunc())
				.TapError(mc => { throw new BadRequestException(mc.ToString()); });
		}

		public void ImportParameters(int connectorId, IEnumerable<ConnectorParameterDto> dtos)
		{
			if (dtos == null)
			{
				throw new BadRequestException("Import parameters request contained no parameter information.");
			}

			var connector = GetForEditing(ConnectorId.From(connectorId));

			// Values of Private and Secret parameters are blanked before UpdateParameters, so an
			// import never carries those values in.
			dtos.ToModels()
				.TapError(ThrowNotValidExceptionFunc())
				.Bind(HideParametersFunc(ConnectorParameterType.Private))
				.Bind(HideParametersFunc(ConnectorParameterType.Secret))
				.Bind(connector.UpdateParameters)
				.Bind(SaveParameterFunc())
				.TapError(mc => { throw new BadRequestException(mc.ToString()); });
		}

		/// <summary>
		/// Mutates the parameter in place: if its type matches, its Value becomes empty; otherwise
		/// it is returned unchanged.
		/// </summary>
		private static ConnectorParameter HideParameter(ConnectorParameter parameter, ConnectorParameterType parameterType)
		{
			if (parameter.Type == parameterType)
			{
				parameter.Value = string.Empty;
			}
			return parameter;
		}

		public void PromoteParameter(int connectorId, int parameterId)
		{
			var connector = GetForEditing(ConnectorId.From(connectorId));

			var id = ConnectorParameterId.From(parameterId);

			if (!connector.Parameters.ContainsId(id))
			{
				throw new NotFoundException($"The Connector parameter with ID {parameterId} could not be found.");
			}

			// -1 moves the parameter one step toward the start of the list, and DemoteParameter
			// passes 1 to move it the other way. The connector is saved whole afterwards.
			connector.Parameters.MoveParameter(id, -1);

			_repository.Save(connector)
				.TapError(error => { throw new BadRequestException(error); });
		}

		public void DemoteParameter(int connectorId, int parameterId)
		{
			var connector = GetForEditing(ConnectorId.From(connectorId));

			var id = ConnectorParameterId.From(parameterId);

			if (!connector.Parameters.ContainsId(id))
			{
				throw new NotFoundException($"The Connector parameter with ID {parameterId} could not be found.");
			}

			connector.Parameters.MoveParameter(id, 1);

			_repository.Save(connector)
				.TapError(error => { throw new BadRequestException(error); });
		}

		public void UpdateUsers(int connectorId, IEnumerable<GlobalIdentifier> userIds)
		{
			if (userIds == null)
			{
				throw new BadRequestException(@"Update users request contained no user information.");
			}

            var connector = GetForEditing(ConnectorId.From(connectorId));

            // Global identifiers are translated to internal user ids through the lookup before
            // UpdateUsers runs.
            connector.UpdateUsers(userIds.ToIds<UserId>(_globalIdentifierLookup, nameof(ConnectorService), true).Select(UserId.From))
                .Bind(SaveParameterFunc())
                .TapError(mc => { throw new BadRequestException(mc.ToString()); });
        }
	}
}
