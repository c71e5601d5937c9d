/*
 * Converts post-sync actions between three shapes: the EF rows (EFSyncScript, SyncScriptLog,
 * EFSyncScriptHistory), the domain models, and the outgoing DTOs. Reading goes from EF row to
 * model through the ToModel overloads, then from model to DTO through ToDto, ToSummaryDto or
 * ToSourceDetailsDtos. Writing goes the other way through UpdateDTO, which overwrites an existing
 * EFSyncScript in place, reconciles its staging template and appends new history rows. Staging
 * template columns are delegated to StagingItemTemplateMap and history row contents to
 * PostSyncActionHistoryMap.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Logs;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.Sync.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.Read;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Shared.Extensions;

namespace Dorlavex.Master.PostSyncActions
{
    public static class PostSyncActionMap
    {
        /// <summary>
        /// Log output longer than this many characters is shortened in log DTOs and flagged as
        /// truncated.
        /// </summary>
        private const int LENGTH_TO_TRUNCATE_LOG_OUTPUT = 100;

        /// <summary>
        /// The source id is passed in separately from the action. Job fields stay null when there
        /// is no execution job. JobStart is also null when the job exists but has no start time.
        /// </summary>
        public static PostSyncActionDto ToDto(this PostSyncAction action, SyncSourceId syncSourceId)
        {
            var dto = new PostSyncActionDto
            {
                Id = (int)action.ID,
                IsEnabled = action.IsEnabled,
                ModifiedOn = action.ModifiedOn,
                Name = (string)action.Name,
                SourceId = (int)syncSourceId,
                Sql = (string)action.Sql,
                JobId = action.ExecutionJob.HasNoValue ? null : (string)action.ExecutionJob.Value.ID,
                JobStatus = action.ExecutionJob.HasNoValue ? null : (string)action.ExecutionJob.Value.Status,
                JobStart = action.ExecutionJob.HasNoValue ? (DateTime?)null : action.ExecutionJob.Value.Started.HasNoValue ? (DateTime?)null : action.ExecutionJob.Value.Started.Value,
                JobMessage = action.ExecutionJob.HasNoValue ? null : action.ExecutionJob.Value.Message
            };

            // The kind comes from the template: no template means a plain script, and any template
            // means a staging action whose target names are always copied.
            if (action.StagingItemTemplate.HasNoValue)
            {
                dto.Type = (string)PostSyncActionType.Script;
            }
            else
            {
                dto.Type = (string)PostSyncActionType.Staging;
                dto.TargetItemName = (string)action.StagingItemTemplate.Value.TargetItemName;
                dto.TargetSourceName = (string)action.StagingItemTemplate.Value.TargetSourceName;
                // Each template subtype fills its own extra fields. A by-key template may list
                // several key columns, while a by-date template yields a one-element array from
                // its single key column.
                if (action.StagingItemTemplate.Value is SnapshotStagingItemTemplate snapshotTemplate)
                {
                    dto.SnapshotPeriod = (string)snapshotTemplate.SnapshotPeriod;
                    dto.SnapshotTimezone = snapshotTemplate.SnapshotTimezone.Id;
                    dto.SnapshotDayEnd = snapshotTemplate.SnapshotDayEnd.HasNoValue ? (TimeSpan?)null : (TimeSpan)snapshotTemplate.SnapshotDayEnd.Value;
                    dto.SnapshotRetentionDays = snapshotTemplate.SnapshotRetentionDays.HasNoValue ? (int?)null : (int)snapshotTemplate.SnapshotRetentionDays.Value;
                }
                else if (action.StagingItemTemplate.Value is IncrementalByKeyStagingItemTemplate incrementalKeyTemplate)
                {
                    dto.IncrementalProcessType = (string)IncrementalProcessType.ByKey;
                    dto.IncrementalDataColumnNames = incrementalKeyTemplate.IncrementalKeyColumns.Select(column => (string)column);
                }
                else if (action.StagingItemTemplate.Value is IncrementalByDateStagingItemTemplate incrementalDateTemplate)
                {
                    dto.IncrementalProcessType = (string)IncrementalProcessType.ByDate;
                    dto.IncrementalDataColumnNames = new string[] { (string)incrementalDateTemplate.IncrementalKeyColumn };
                }
                else if (action.StagingItemTemplate.Value is FullStagingItemTemplate _)
                {
                }
                else
                {
                    // Any other template subtype ends the mapping with an exception instead of
                    // returning a partly filled DTO.
                    throw new NotSupportedException($"Cannot map staging template of type {action.StagingItemTemplate.GetType()}");
                }
            }

            return dto;
        }

        /// <summary>
        /// Copies the identity, SQL, target, job and type fields and adds the source name. Snapshot
        /// and incremental fields are not carried over, so they keep their default values on the
        /// result.
        /// </summary>
        public static PostSyncActionDtoWithSourceDetails ToSourceDetailsDto(this PostSyncActionDto dto, SyncSourceName syncSourceName)
        {
            return new PostSyncActionDtoWithSourceDetails
            {
                Id = dto.Id,
                IsEnabled = dto.IsEnabled,
                ModifiedOn = dto.ModifiedOn,
                Name = dto.Name,
                SourceId = dto.SourceId,
                SourceName = (string)syncSourceName,
                Sql = dto.Sql,
                TargetItemName = dto.TargetItemName,
                TargetSourceName = dto.TargetSourceName,
                JobId = dto.JobId,
                JobStatus = dto.JobStatus,
                JobStart = dto.JobStart,
                JobMessage = dto.JobMessage,
                Type = dto.Type,
            };
        }

        public static IEnumerable<PostSyncActionDtoWithSourceDetails> ToSourceDetailsDtos(this IEnumerable<PostSyncActionWithSourceDetails> actions)
        {
            // Each action supplies both its source id and its name, so one pass builds the full
            // DTO. The sequence is lazy and maps again on every enumeration.
            return actions.Select(action => action.ToDto(action.SyncSourceId).ToSourceDetailsDto(action.SyncSourceName));
        }

        /// <summary>
        /// Builds the action collection from EF rows sorted by Sequence, so the collection order
        /// follows the stored sequence numbers.
        /// </summary>
        public static Result<PostSyncActionCollection> ToModel(this IEnumerable<EFSyncScript> dtos)
        {
            // Select is lazy, so each row is mapped inside the Try below. An exception from
            // mapping a row (for example, one holding more than one staging template) or from Add
            // becomes a failed Result instead of escaping.
            var actions = dtos.OrderBy(dto => dto.Sequence).Select(dto => dto.ToModel());
            var collection = new PostSyncActionCollection();
            var tryResult = Result.Try(() =>
            {
                foreach (var action in actions)
                {
                    collection.Add(action);
                }
            });
            if (tryResult.IsFailure)
            {
                // The failure message is kept and the partly filled collection is discarded.
                return tryResult.ConvertFailure<PostSyncActionCollection>();
            }
            return collection;
        }
        /// <summary>
        /// Unlike the DTO list mappers further down, these model projections are not materialised,
        /// so each enumeration runs the mapping again.
        /// </summary>
        public static IEnumerable<PostSyncActionLog> ToModel(this IEnumerable<SyncScriptLog> efModels)
        {
            return efModels.Select(dto => dto.ToModel());
        }

        public static PostSyncActionLog ToModel(this SyncScriptLog efModel)
        {
            return new PostSyncActionLog(
                (PostSyncActionLogId)efModel.ID,
                efModel.Start,
                efModel.End,
                efModel.Duration,
                efModel.Result,
                efModel.Output);
        }

        public static IEnumerable<PostSyncActionHistory> ToModel(this IEnumerable<EFSyncScriptHistory> efModels)
        {
            return efModels.Select(dto => dto.ToModel());
        }

        /// <summary>
        /// Casts each raw column to its typed identifier or value; the comment and timestamp pass
        /// through unchanged.
        /// </summary>
        public static PostSyncActionHistory ToModel(this EFSyncScriptHistory efModel)
        {
            return new PostSyncActionHistory(
                (PostSyncActionHistoryId)efModel.ID,
                (PostSyncActionSql)efModel.SQL,
                (AuthorisationUsername)efModel.Username,
                (AuthorisationUserId)efModel.UserID,
                efModel.Comment,
                efModel.ModifiedOn);
        }

        /// <summary>
        /// Rebuilds one action from its row. A job exists only when JobID is non-empty, and each
        /// null job timestamp becomes an empty Maybe. The history list always starts empty here;
        /// histories are not read from the row.
        /// </summary>
        public static PostSyncAction ToModel(this EFSyncScript dto)
        {
            var jobMaybe = string.IsNullOrEmpty(dto.JobID)
                ? Maybe<PostSyncActionJob>.None
                : new PostSyncActionJob(dto.JobID, dto.JobStatus, dto.JobMessage, dto.JobSubmitted.HasValue ? dto.JobSubmitted.Value : (Maybe<DateTime>) Maybe.None, dto.JobStart.HasValue ? dto.JobStart.Value : (Maybe<DateTime>)Maybe.None, dto.JobFinished.HasValue ? dto.JobFinished.Value : (Maybe<DateTime>)Maybe.None);

            var ID = (PostSyncActionId)dto.ID;
            var name = (PostSyncActionName)dto.Name;
            var isEnabled = dto.IsEnabled;
            var sql = (PostSyncActionSql)dto.SQL;
            var modifiedOn = dto.ModifiedOn;
            var job = jobMaybe;
            // SingleOrDefault treats a null or empty template collection as no template and throws
            // if the row holds more than one.
            var templateDto = dto.StagingItemTemplate?.SingleOrDefault();
            StagingItemTemplate template = templateDto == null ? null : StagingItemTemplateMap.ToModel(templateDto);
            return new PostSyncAction(ID, name, isEnabled, sql, modifiedOn, job, template, new List<PostSyncActionHistory>());
        }

        /// <summary>
        /// ToList materialises the summaries immediately, so later enumerations do not map the
        /// actions again.
        /// </summary>
        public static IEnumerable<PostSyncActionSummary> ToSummaryDtos(this IEnumerable<PostSyncAction> actions)
        {
            return actions.Select(a => a.ToSummaryDto()).ToList();
        }

        public static PostSyncActionSummary ToSummaryDto(this PostSyncAction action)
        {
            // Uses the same rule as ToDto: staging when a template is present, script otherwise.
            return new PostSyncActionSummary(
                (int)action.ID,
                action.Name,
                action.StagingItemTemplate.HasValue ? PostSyncActionType.Staging : PostSyncActionType.Script,
                action.IsEnabled);
        }

        public static IEnumerable<PostSyncActionLogDto> ToDtos(this IEnumerable<PostSyncActionLog> logs)
        {
            return logs.Select(a => a.ToDto()).ToList();
        }

        /// <summary>
        /// Output is cut to the length limit, and the final flag records whether it was longer. A
        /// 250-character output gives true; one of exactly 100 characters gives false.
        /// </summary>
        public static PostSyncActionLogDto ToDto(this PostSyncActionLog action)
        {
            return new PostSyncActionLogDto(
                (int)action.ID,
                action.Start,
                action.End,
                action.Duration,
                action.Result,
                action.Output.Truncate(LENGTH_TO_TRUNCATE_LOG_OUTPUT),
                action.Output.Length > LENGTH_TO_TRUNCATE_LOG_OUTPUT);
        }

        public static IEnumerable<PostSyncActionHistoryDto> ToDtos(this IEnumerable<PostSyncActionHistoryWithIsLatest> logs)
        {
            return logs.Select(a => a.ToDto()).ToList();
        }

        /// <summary>
        /// Unwraps the history's typed fields to primitives and adds the IsLatest flag from the
        /// wrapper. The user id is not part of this DTO.
        /// </summary>
        public static PostSyncActionHistoryDto ToDto(this PostSyncActionHistoryWithIsLatest history)
        {
            return new PostSyncActionHistoryDto(
                (int)history.PostSyncActionHistory.Id,
                (string)history.PostSyncActionHistory.Sql,
                (string)history.PostSyncActionHistory.Username,
                history.PostSyncActionHistory.Comment,
                history.PostSyncActionHistory.ModifiedOn,
                history.IsLatest);
        }

        /// <summary>
        /// Writes the action onto an existing EF row in place. The basic columns are always written
        /// first. The template and history steps each return a Result, and their failures are
        /// joined with newlines into one failure. deletedTemplate is set only when a stored
        /// template was removed because the action no longer has one; it is handed back to the
        /// caller.
        /// </summary>
        public static Result UpdateDTO(this PostSyncAction action, EFSyncScript dto, int sequence, out EFStagingItemTemplate deletedTemplate)
        {
            var combinedResult = new List<Result>();
            UpdateBasicProperties(action, dto, sequence);
            combinedResult.Add(UpdateStagingItemTemplate(action, dto, out deletedTemplate));
            combinedResult.Add(AddPostSyncActionHistories(action, dto));
            var result = combinedResult.Combine(Environment.NewLine);
            if (result.IsFailure)
            {
                return result;
            }

            return Result.Success();
        }

        /// <summary>
        /// Overwrites every scalar column, including Sequence, which comes from the caller. With no
        /// execution job, all job columns are cleared to null. A job that lacks a start, submit or
        /// finish time clears just that column.
        /// </summary>
        private static void UpdateBasicProperties(PostSyncAction action, EFSyncScript dto, int sequence)
        {
            dto.Name = (string)action.Name;
            dto.IsEnabled = action.IsEnabled;
            dto.SQL = (string)action.Sql;
            dto.ModifiedOn = action.ModifiedOn;
            dto.Sequence = sequence;
            dto.JobID = action.ExecutionJob.HasValue ? (string)action.ExecutionJob.Value.ID : null;
            dto.JobMessage = action.ExecutionJob.HasValue ? action.ExecutionJob.Value.Message : null;
            dto.JobStart = action.ExecutionJob.HasValue ? action.ExecutionJob.Value.Started.HasValue ? action.ExecutionJob.Value.Started.Value : (DateTime?) null : null;
            dto.JobStatus = action.ExecutionJob.HasValue ? (string)action.ExecutionJob.Value.Status : null;
            dto.JobSubmitted = action.ExecutionJob.HasValue ? action.ExecutionJob.Value.Submitted.HasValue ? action.ExecutionJob.Value.Submitted.Value : (DateTime?) null : null;
            dto.JobFinished = action.ExecutionJob.HasValue ? action.ExecutionJob.Value.Finished.HasValue ? action.ExecutionJob.Value.Finished.Value : (DateTime?) null : null;
        }

        /// <summary>
        /// Keeps the row's template in line with the action, treating the first stored template as
        /// the current one.
        /// </summary>
        private static Result UpdateStagingItemTemplate(PostSyncAction action, EFSyncScript dto, out EFStagingItemTemplate deletedTemplate)
        {
            deletedTemplate = null;
            var dtoTemplate = dto.StagingItemTemplate?.FirstOrDefault();
            // Action without a template: any stored template is removed and reported through
            // deletedTemplate. If nothing is stored, nothing changes.
            if (action.StagingItemTemplate.HasNoValue)
            {
                if (dtoTemplate != null)
                {
                    dto.StagingItemTemplate?.Remove(dtoTemplate);
                    deletedTemplate = dtoTemplate;
                }

                return Result.Success();
            }

            // Action with a template but none stored: a new template row is created in a new
            // collection, replacing a null or empty one, before its columns are filled.
            if (dtoTemplate == null)
            {
                dtoTemplate = new EFStagingItemTemplate();
                dto.StagingItemTemplate = new System.Collections.ObjectModel.Collection<EFStagingItemTemplate>() { dtoTemplate };
            }

            // Both paths always succeed; the column contents come from StagingItemTemplateMap.
            StagingItemTemplateMap.UpdateDTO(action.StagingItemTemplate.Value, dtoTemplate);
            return Result.Success();
        }

        /// <summary>
        /// Only histories without an id (not yet stored) are appended as new rows; a history that
        /// already has an id yields a failure instead. For example, two new histories and one
        /// stored one add two rows and return one failure. The new rows stay added either way.
        /// </summary>
        private static Result AddPostSyncActionHistories(PostSyncAction action, EFSyncScript dto)
        {
            var results = new List<Result>();
            foreach (var postSyncActionHistory in action.PostSyncActionHistories)
            {
                if (postSyncActionHistory.Id == PostSyncActionHistoryId.None)
                {
                    var actionHistory = new EFSyncScriptHistory();
                    results.Add(PostSyncActionHistoryMap.UpdateDTO(postSyncActionHistory, actionHistory));
                    dto.SyncScriptHistories.Add(actionHistory);
                    continue;
                }
                results.Add(Result.Failure("Updating Post Sync Action Histories is not supported."));
            }
            return results.Combine(Environment.NewLine);
        }

        /// <summary>
        /// True only when both the target item name and the target source name match under their
        /// own comparers.
        /// </summary>
        public static bool TargetsSameItemAndSource(this StagingItemTemplate thisTemplate, StagingItemTemplate otherTemplate)
        {
            return new SyncItemNameComparer().Equals(thisTemplate.TargetItemName, otherTemplate.TargetItemName)
                   && new SyncSourceNameComparer().Equals(thisTemplate.TargetSourceName, otherTemplate.TargetSourceName);
        }
    }
}
