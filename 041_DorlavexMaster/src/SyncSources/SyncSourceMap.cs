/*
 * Converts between EF source entities and SyncSource models in both directions. ToModel maps each
 * entity, with its post sync actions, and gathers the results into a SyncSourceCollection.
 * UpdateDTO writes a model's actions back onto an existing entity and reports, through out
 * parameters, the scripts and templates that were dropped and the actions whose SQL is new or
 * changed. CatchupModel copies entity IDs onto model objects that still have no ID, matching
 * actions by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.SyncSources;

public static class SyncSourceMap
{
    public static Result<SyncSourceCollection> ToModel(this IEnumerable<EFSource> dtos)
    {
        // Select is lazy, so each conversion runs inside the Try below; an exception from one,
        // such as reading .Value of a failed action mapping, becomes a failed result instead of
        // escaping.
        var sources = dtos.Select(dto => dto.ToModel());
        var collection = new SyncSourceCollection();

        var result = Result.Try(() =>
        {
            foreach (var source in sources)
            {
                // An exception from Add ends the loop, and the partly filled collection is
                // discarded with the failure.
                collection.Add(source);
            }
        });
        if (result.IsFailure)
        {
            return result.ConvertFailure<SyncSourceCollection>();
        }

        return Result.Success(collection);
    }

    public static SyncSource ToModel(this EFSource dto) => new(
        (SyncSourceId)dto.ID,
        (SyncSourceName)dto.Name,
        (SyncSourceType)dto.Type,
        Dorlavex.Master.PostSyncActions.PostSyncActionMap.ToModel(dto.SyncScripts).Value
    );

    public static Result UpdateDTO(
        this SyncSource parentSource,
        EFSource sourceDto,
        out PostSyncActions.PostSyncActionCollection updatedSqlActions,
        out IEnumerable<EFSyncScript> deletedActions,
        out IList<EFStagingItemTemplate> deletedTemplates)
    {
        List<Result> results = new();
        var actionModelIDs = parentSource.Actions.Select(p => (int)p.ID);
        var updatedSqlActionsTemp = new PostSyncActions.PostSyncActionCollection();
        // ToList snapshots the scripts to delete before the loop below removes them from the same
        // SyncScripts collection it would otherwise still be enumerating.
        deletedActions = sourceDto.SyncScripts
            .Where(ss => !actionModelIDs.Contains(ss.ID))
            .ToList();
        deletedTemplates = new List<EFStagingItemTemplate>();

        foreach (var actionEntity in deletedActions)
        {
            sourceDto.SyncScripts.Remove(actionEntity);
        }

        for (var i = 0; i < parentSource.Actions.Count; i++)
        {
            var action = parentSource.Actions[i];
            // Sequence is the 1-based position in the model's action list, so the third action is
            // written with sequence 3 whatever its ID.
            var sequence = i + 1;
            EFStagingItemTemplate? deletedTemplate = null;

            // A new action is always reported as having updated SQL, since no stored script exists
            // to compare against.
            if (action.ID == Dorlavex.ETL.PostSyncActions.PostSyncActionId.None) //Create new Post Sync Action
            {
                var ssEntity = new EFSyncScript();
                sourceDto.SyncScripts.Add(ssEntity);
                results.Add(PostSyncActions.PostSyncActionMap.UpdateDTO(action, ssEntity, sequence, out deletedTemplate));
                updatedSqlActionsTemp.Add(action);
            }
            else //Update existing Post Sync Action
            {
                // Single throws when zero or several scripts share the action's ID, and the Try
                // records that as the database error message; the mapping result added inside the
                // lambda lands in the same list.
                results.Add(Result.Try(
                    () =>
                    {
                        var ssEntity = sourceDto.SyncScripts.Single(ss => ss.ID == (int)action.ID);
                        // Trimming means edits to leading or trailing whitespace only, e.g.
                        // "SELECT 1 " against "SELECT 1", do not count as a SQL change.
                        if (action.Sql.Value.Trim() != ssEntity.SQL.Trim())
                        {
                            updatedSqlActionsTemp.Add(action);
                        }

                        results.Add(PostSyncActions.PostSyncActionMap.UpdateDTO(action, ssEntity, sequence, out deletedTemplate));
                    },
                    ex => $"Database error reading Post Sync Action with ID {action.ID} on Source with ID {sourceDto.ID}."));
            }

            if (deletedTemplate is not null)
            {
                deletedTemplates.Add(deletedTemplate);
            }
        }

        updatedSqlActions = updatedSqlActionsTemp;

        // Combine joins every failure message with newlines, so all failing actions are reported
        // together rather than only the first.
        var combined = results.Combine(Environment.NewLine);
        if (combined.IsFailure)
        {
            return combined;
        }
        return Result.Success();
    }

    /// <summary>
    ///     Update a <see cref="SyncSource"/> and all their <see cref="PostSyncActions.PostSyncAction"/>s
    ///     with IDs assigned in the database (where they were not provided before).
    /// </summary>
    /// <param name="sourceModel">Source model object to update.</param>
    /// <param name="sourceEntity">Source DTO entity to use to find the updated model values.</param>
    public static Result CatchupModel(this SyncSource sourceModel, EFSource sourceEntity)
    {
        List<Result> results = new();

        // Only a model without an ID takes the entity's ID; an existing ID is left unchanged.
        if (sourceModel.ID == SyncSourceId.None)
        {
            results.Add(Result.Try(
                () => sourceModel.ID = (SyncSourceId)sourceEntity.ID,
                ex => $"Failed to update Sync Source model ID from Entity ID with exception: {ex.Message}."));
        }

        foreach (var actionModel in sourceModel.Actions.Where(a => a.ID == Dorlavex.ETL.PostSyncActions.PostSyncActionId.None))
        {
            results.Add(Result.Try(
                () =>
                {
                    // A new action has no ID to match on, so it is found by name; a missing or
                    // duplicated name makes Single throw, which is recorded and the loop carries
                    // on with the next action.
                    var actionEntity = sourceEntity.SyncScripts.Single(ss => ss.Name == actionModel.Name);
                    actionModel.ID = (Dorlavex.ETL.PostSyncActions.PostSyncActionId)actionEntity.ID;
                },
                ex => $"Failed to update Post Sync Action model ID from Entity ID with exception: {ex.Message}."));
        }

        var combined = results.Combine(Environment.NewLine);
        if (combined.IsFailure)
        {
            return combined;
        }
        return Result.Success();
    }
}
