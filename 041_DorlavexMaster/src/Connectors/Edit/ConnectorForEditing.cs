/*
 * Holds a connector's parameters and the set of users linked to it, and edits both in place.
 * Problems come back as a MessageCollection keyed by field, with the codes NOT_UNIQUE or
 * INVALID_VALUE. Each mutator changes this same instance and returns it, so calls chain and
 * callers holding the object see the changes. Exceptions thrown by the parameter collection are
 * caught with Result.Try and turned into messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Identity;
using Shared.Validation;

namespace Dorlavex.Master.Connectors.Edit;

public class ConnectorForEditing
{
    public ConnectorForEditing(ConnectorId id, ConnectorParameterCollection parameters, IEnumerable<UserId> users)
    {
        ID = id;
        Parameters = parameters;
        // Copying into a HashSet drops duplicate user IDs and keeps later edits from touching the
        // caller's sequence.
        Users = new HashSet<UserId>(users);
    }

    public ConnectorId ID { get; init; }
    public ConnectorParameterCollection Parameters { get; set; } = new();

    public ISet<UserId> Users { get; set; } = new HashSet<UserId>();

    public ConnectorForEditing WithParameters(ConnectorParameterCollection parameters)
    {
        Parameters = parameters;
        return this;
    }

    public ConnectorForEditing WithUsers(IEnumerable<UserId> users)
    {
        Users = new HashSet<UserId>(users);
        return this;
    }

    public Result<ConnectorForEditing, MessageCollection> AddUser(UserId userId)
    {
        var added = Users.Add(userId);

        // HashSet.Add returns false for a user already present, which is reported as NOT_UNIQUE
        // instead of being ignored.
        return added
            ? this
            : new MessageCollection(new Message("userId", "NOT_UNIQUE"));
    }

    public Result<ConnectorForEditing, MessageCollection> RemoveUser(UserId userId)
    {
        var removed = Users.Remove(userId);

        // Removing a user who is not in the set returns false and is reported as INVALID_VALUE.
        return removed
            ? this
            : new MessageCollection(new Message("userId", "INVALID_VALUE"));
    }

    public Result<ConnectorForEditing, MessageCollection> AddParameter(ConnectorParameter parameter)
    {
        var parameterAdder = () =>
        {
            Parameters.Add(parameter);

            return this;
        };

        // Any exception from Add, not only a duplicate name, is reported as NOT_UNIQUE on Name;
        // the exception itself is discarded.
        var parameterAdderErrorFactory = (Exception _) => new MessageCollection(new Message(nameof(parameter.Name), "NOT_UNIQUE"));

        return Result.Try(parameterAdder, parameterAdderErrorFactory);
    }

    public Result<ConnectorForEditing, MessageCollection> UpdateParameter(ConnectorParameter parameter)
    {
        var parameterUpdater = () =>
        {
            Parameters.AddOrUpdate(parameter);

            return this;
        };

        var parameterUpdaterErrorFactory = (Exception _) => new MessageCollection(new Message(nameof(parameter.Name), "NOT_UNIQUE"));

        return Result.Try(parameterUpdater, parameterUpdaterErrorFactory);
    }

    public Result<ConnectorForEditing, MessageCollection> UpdateParameters(IEnumerable<ConnectorParameter> parameters)
    {
        // Try to update/add all the parameters
        var result = parameters
            .Select(UpdateParameter)
            .Combine();

        // UpdateParameter edits the collection in place, so parameters applied before a failing
        // one stay changed even though a failure is returned.
        if (result.IsFailure)
        {
            // But return any error
            return result.ConvertFailure<ConnectorForEditing>();
        }

        return this;
    }

    public Result<ConnectorForEditing, MessageCollection> UpdateUsers(IEnumerable<UserId> userIds)
    {
        var newUserIds = new HashSet<UserId>(userIds);
        // Both differences are materialised into HashSets before any user is added or removed, so
        // changing Users during the updates cannot alter what gets added or removed. Example:
        // current {A,B}, requested {B,C}: remove {A}, add {C}, B untouched.
        var usersToRemove = new HashSet<UserId>(Users.Except(newUserIds));
        var usersToAdd = new HashSet<UserId>(newUserIds.Except(Users));

        var removeUserResults = usersToRemove.Select(RemoveUser);
        var addUserResults = usersToAdd.Select(AddUser);

        var result = removeUserResults.Union(addUserResults).Combine();

        if (result.IsFailure)
        {
            return result.ConvertFailure<ConnectorForEditing>();
        }

        return this;
    }

    public Result<ConnectorForEditing, MessageCollection> DeleteParameter(ConnectorParameterId id)
    {
        var parameterRemover = () =>
        {
            // The IndexOfId result is passed straight to RemoveAt; any exception this raises for
            // an unknown id is reported as INVALID_VALUE on id.
            Parameters.RemoveAt(Parameters.IndexOfId(id));

            return this;
        };

        var parameterRemoverErrorFactory = (Exception _) => new MessageCollection(new Message("id", "INVALID_VALUE"));

        return Result.Try(parameterRemover, parameterRemoverErrorFactory);
    }
}

/// <summary>
/// Transfer shape in which users are GlobalIdentifier values rather than UserId.
/// </summary>
public class ConnectorForEditingDTO
{
    // Id
    public ConnectorId ID { get; set; }

    // Parameters
    public ConnectorParameterCollection Parameters { get; set; }

    public IEnumerable<GlobalIdentifier> Users { get; set; }
}
