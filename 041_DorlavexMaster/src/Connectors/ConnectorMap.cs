/*
 * Copies an edited connector onto its Entity Framework entity and converts it to and from its API
 * shape. UpdateDTO matches parameters by ID. Parameters with ID None get new entities, existing
 * ones are looked up and updated, and entities whose ID no longer appears are removed and handed
 * back through deletedParameters. It then brings the entity's user set in line with the edited
 * list, using the users DbSet. The API mappers translate user IDs to and from global identifiers
 * through the lookup.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.Master.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Connectors
{
	public static class ConnectorMap
	{
		public static Result UpdateDTO(this ConnectorForEditing connector, EFDorlavexConnect dto, DbSet<EFUser> users, out IEnumerable<EFConnectorParameter> deletedParameters)
		{
			IEnumerable<int> parameterModelIDs = connector.Parameters.Select(p => (int)p.ID);
			// ToList takes the snapshot now, before the loop adds new entities. The same list is
			// returned through the out parameter and drives the removals below.
			deletedParameters = dto.ConnectorParameters.Where(cp => !parameterModelIDs.Contains(cp.ID)).ToList();

			List<Result> updateParameterResults = new List<Result>();
			for (int i = 0; i < connector.Parameters.Count; i++)
			{
				ConnectorParameter parameter = connector.Parameters.ElementAt(i);
				// Sequence is the 1-based list position, so the third parameter is stored with
				// sequence 3.
				int sequence = i + 1;
				// ID None marks a parameter that has no stored entity yet.
				if (parameter.ID == ConnectorParameterId.None)
				{
					EFConnectorParameter entityToAdd = new EFConnectorParameter();
					parameter.UpdateDTO(connector.ID, sequence, entityToAdd);
					dto.ConnectorParameters.Add(entityToAdd);
				}
				else
				{
					// Result.Try turns an exception from Single (no match, or more than one) into
					// a failed Result carrying the message below, rather than throwing.
					updateParameterResults.Add(Result.Try(() =>
					{
						EFConnectorParameter entity = dto.ConnectorParameters.Single(cp => cp.ID == (int)parameter.ID);
						parameter.UpdateDTO(connector.ID, sequence, entity);
					}, ex => $"Database error reading connector parameter with ID {parameter.ID} on connector with ID {connector.ID}."));
				}
			}

			// Failures are joined, separated by newlines. On any failure the method returns before
			// deletions and user changes, but additions and updates already made to dto stay in
			// place.
			Result stepResult = updateParameterResults.Combine(Environment.NewLine);
			if (stepResult.IsFailure)
			{
				return stepResult;
			}

			// This loop walks the snapshot list, not dto.ConnectorParameters, so removing from
			// that collection here is not done while it is being enumerated.
			foreach (EFConnectorParameter deletedParameter in deletedParameters)
			{
				dto.ConnectorParameters.Remove(deletedParameter);
			}

			// ToList is needed so that dto.Users is not enumerated while the loop below removes
			// from it.
			List<EFUser> usersToRemove = dto.Users.Where(user => !connector.Users.Contains((UserId)user.ID)).ToList();
			IEnumerable<int> userIdsToAdd = connector.Users.Where(userId => !dto.Users.Any(user => (UserId)user.ID == userId)).Select(userId => (int)userId);
			// Only IDs not already on the entity are fetched, so no user is added twice. An ID
			// with no matching row is simply not added.
			IQueryable<EFUser> usersToAdd = users.Where(user => userIdsToAdd.Contains(user.ID));
			foreach (EFUser user in usersToRemove)
			{
				dto.Users.Remove(user);
			}
			foreach (EFUser user in usersToAdd)
			{
				dto.Users.Add(user);
			}

			return Result.Success();
		}

		/// <summary>
		/// Parameters pass through unchanged; only user IDs are converted to global identifiers.
		/// </summary>
		public static ConnectorForEditingDTO ContextToApi(this ConnectorForEditing connectorForEditing, IGlobalIdentifierLookup globalIdentifierLookup) => new ConnectorForEditingDTO
		{
			ID = connectorForEditing.ID,
			Parameters = connectorForEditing.Parameters,
			Users = connectorForEditing.Users.ToGlobalDs(globalIdentifierLookup),
		};

		public static ConnectorForEditing ApiToContext(ConnectorForEditingDTO connectorForEditing, IGlobalIdentifierLookup globalIdentifierLookup)
		{
			// Global identifiers are resolved back to local IDs and wrapped as UserId values.
			var users = connectorForEditing.Users.ToIds<UserId>(globalIdentifierLookup, nameof(ConnectorMap), true).Select(UserId.From);
			return new ConnectorForEditing(connectorForEditing.ID, connectorForEditing.Parameters, users);
		}
	}
}
