/*
 * Validates an incoming post-sync action definition and turns it into a PostSyncAction model,
 * collecting every failure as messages keyed by property name instead of stopping at the first.
 * ToModel checks the name and SQL and hands the staging target fields to
 * ToStagingItemTemplateModel. That method picks a full, snapshot or incremental template from
 * which fields are filled, and runs the matching Validate methods. Each validator returns
 * Result<bool, MessageCollection>, and the caller merges their failures. On update, the existing
 * ID and execution job are kept, and a history entry is recorded only when the SQL text changed.
 */
using CSharpFunctionalExtensions;

using Dorlavex.ETL;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.Master.App;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.PostSyncActions.Jobs;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Dorlavex.Master.SyncSources;


using Dorlavex.Sync.CrossRuntime;

using Shared.Extensions;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.PostSyncActions.CreateOrUpdate
{
	/// <summary>
	/// Mutable request shape whose properties arrive unvalidated; nothing is checked until ToModel
	/// is called.
	/// </summary>
	public class PostSyncActionCreateOrUpdateRequest
	{
		/// <summary>
		/// Error codes placed in Message entries against the offending property name, alongside the
		/// shared "INVALID_VALUE", "REQUIRED_PROPERTY" and "NOT_UNIQUE" codes.
		/// </summary>
		const string TARGET_SOURCE_AND_ITEM_ERROR = "TARGET_SOURCE_AND_ITEM_ERROR";
		const string CANNOT_TARGET_NON_STAGING_SOURCE = "CANNOT_TARGET_NON_STAGING_SOURCE";
		const string SNAPSHOT_PERIOD_DOES_NOT_EXIST = "SNAPSHOT_PERIOD_DOES_NOT_EXIST";
		const string SNAPSHOT_TIMEZONE_REQUIRED_ERROR = "SNAPSHOT_TIMEZONE_REQUIRED_ERROR";
		const string SNAPSHOT_RETENTION_DAYS_REQUIRED_ERROR = "SNAPSHOT_RETENTION_DAYS_REQUIRED_ERROR";
		const string SNAPSHOT_PERIOD_REQUIRED_ERROR = "SNAPSHOT_PERIOD_REQUIRED_ERROR";
		const string SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR = "SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR";
		const string ONLY_ONE_INCREMENTAL_COLUMN_ALLOWED_FOR_INCREMENTAL_BY_DATE = "ONLY_ONE_INCREMENTAL_COLUMN_ALLOWED_FOR_INCREMENTAL_BY_DATE";
		const string INVALID_INCREMENTAL_COLUMN = "INVALID_INCREMENTAL_COLUMN";
		const string FAILED_INCREMENTAL_COLUMN_RESOLUTION = "FAILED_INCREMENTAL_COLUMN_RESOLUTION";

		public string Name { get; set; }
		public string Sql { get; set; }
		public bool IsEnabled { get; set; }

		public string TargetSourceName { get; set; }
		public string TargetItemName { get; set; }
		/// <summary>
		/// Any non-empty value switches on incremental mode, even one that later fails to parse.
		/// </summary>
		public string IncrementalProcessType { get; set; }
		public IEnumerable<string> IncrementalDataColumnNames { get; set; }

		/// <summary>
		/// A non-blank SnapshotPeriod or SnapshotTimezone switches on snapshot mode; SnapshotDayEnd
		/// or SnapshotRetentionDays alone do not.
		/// </summary>
		public string SnapshotPeriod { get; set; }
		public string SnapshotTimezone { get; set; }
		public TimeSpan? SnapshotDayEnd { get; set; }
		public int? SnapshotRetentionDays { get; set; }

		public string? Comment { get; set; }

		/// <summary>
		/// All three validations run before any result is inspected, so errors from name, SQL and
		/// staging target are reported together; a null existingAction means create.
		/// </summary>
		public Result<PostSyncAction, MessageCollection> ToModel(ISessionSummary sessionSummary, SyncSourceCollection syncSources, ICustomPeriodTypeProvider customPeriodTypeProvider, IViewColumnResolver viewColumnResolver, PostSyncAction? existingAction = null)
		{
			// Validate data
			var nameValidation = Result.Try(() => (PostSyncActionName)Name!)
				.MapError(_ => new MessageCollection(new Message(nameof(Name), "INVALID_VALUE")));
			var sqlValidation = Result.Try(() => (PostSyncActionSql)Sql)
				.MapError(_ => new MessageCollection(new Message(nameof(Sql), "INVALID_VALUE")));
			// Success with a null value here means no staging target was requested.
			var stagingItemTemplateValidation = ToStagingItemTemplateModel(syncSources, customPeriodTypeProvider, viewColumnResolver);

			var isUpdate = existingAction != null;

			// Process result
			if (nameValidation.IsSuccess && sqlValidation.IsSuccess && stagingItemTemplateValidation.IsSuccess)
			{
				var stagingItemTemplate = stagingItemTemplateValidation.Value;


				// Attribution comes from the session; this timestamp is a separate DateTime.UtcNow
				// call from modifiedDate, so the two can differ slightly.
				var history = new PostSyncActionHistory(PostSyncActionHistoryId.None, (PostSyncActionSql)Sql!, (AuthorisationUsername)sessionSummary.Attribution!, (AuthorisationUserId)sessionSummary.AuthorisationRequestor!.ID, Comment!, DateTime.UtcNow);


				var id = isUpdate ? existingAction!.ID : PostSyncActionId.None;
				var name = (PostSyncActionName)this.Name!;
				var isEnabled = this.IsEnabled;
				var sql = (PostSyncActionSql)this.Sql!;
				var modifiedDate = DateTime.UtcNow;
				// An update keeps the existing execution job.
				var existingJob = isUpdate ? existingAction!.ExecutionJob : Maybe<PostSyncActionJob>.None;
				// Maybe.From on a null template yields None, so an action without a target gets no
				// staging template.
				var stagingItemTemplateMaybe = Maybe.From<StagingItemTemplate>(stagingItemTemplate!);
				// A create, or an update whose SQL differs, gets one history entry; an update with
				// identical SQL gets none. string.Equals is ordinal, so a whitespace-only or case
				// change still counts as changed.
				var histories = isUpdate && this.Sql!.Equals((string)existingAction!.Sql) ? Enumerable.Empty<PostSyncActionHistory>() : new List<PostSyncActionHistory>() { history };

				var postSyncAction = new PostSyncAction(id, name, isEnabled, sql, modifiedDate, existingJob, stagingItemTemplateMaybe!, histories);

				return Result.Success<PostSyncAction, MessageCollection>(postSyncAction);
			}

			// Everything in the else is failure
			return Result.Failure<PostSyncAction, MessageCollection>(new MessageCollection(new List<List<Message>>() {
					nameValidation.IsFailure ? nameValidation.Error.Messages : new List<Message>(),
					sqlValidation.IsFailure ? sqlValidation.Error.Messages : new List<Message>(),
					stagingItemTemplateValidation.IsFailure ? stagingItemTemplateValidation.Error.Messages : new List<Message>(),
				}.SelectMany(x => x)));
		}


		#region Staging Item Template

		private Result<StagingItemTemplate, MessageCollection> ToStagingItemTemplateModel(SyncSourceCollection syncSources, ICustomPeriodTypeProvider customPeriodTypeProvider, IViewColumnResolver viewColumnResolver)
		{
			// Exactly one of the two target fields is filled. Only the blank one gets the error
			// code; for example source "X" with a blank item gives TargetItemName the code and
			// TargetSourceName an empty code.
			if (string.IsNullOrWhiteSpace(TargetItemName) != string.IsNullOrWhiteSpace(TargetSourceName))
				return Result.Failure<StagingItemTemplate, MessageCollection>(
					new MessageCollection(
						new Message(nameof(TargetSourceName), string.IsNullOrWhiteSpace(TargetSourceName) ? TARGET_SOURCE_AND_ITEM_ERROR : ""),
						new Message(nameof(TargetItemName), string.IsNullOrWhiteSpace(TargetItemName) ? TARGET_SOURCE_AND_ITEM_ERROR : "")
					)
				);

			// Both target fields blank means no staging template, returned as success with null.
			if (string.IsNullOrWhiteSpace(TargetItemName)) return Result.Success<StagingItemTemplate, MessageCollection>(null);

			// The incremental check uses IsNullOrEmpty, so a whitespace-only process type still
			// selects incremental mode and then fails type validation.
			var isSnapshotProcess = !string.IsNullOrWhiteSpace(SnapshotPeriod) || !string.IsNullOrWhiteSpace(SnapshotTimezone);
			var isIncrementalProcess = !string.IsNullOrEmpty(IncrementalProcessType);

			if (isSnapshotProcess && isIncrementalProcess)
				return Result.Failure<StagingItemTemplate, MessageCollection>(
					new MessageCollection(
						new Message(nameof(IncrementalProcessType), SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR),
						new Message(nameof(SnapshotPeriod), SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR),
						new Message(nameof(SnapshotTimezone), SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR)
				));

			// Every applicable validator runs eagerly so that all their messages can be combined
			// below.
			var results = new List<Result<bool, MessageCollection>>()
			{
					ValidateSourceName(syncSources),
					ValidateItemName()
			};

			if (isSnapshotProcess)
			{
				results.AddMany(new[] { ValidateSnapshotPeriod(customPeriodTypeProvider), ValidateSnapshotTimezone(), ValidateSnapshotDayEnd(), ValidateSnapshotRetentionDays() });
			}

			if (isIncrementalProcess)
			{
				results.AddMany(new[] { ValidateIncrementalProcessType(), ValidateIncrementalColumns(viewColumnResolver) });
			}

			if (results.All(result => result.IsSuccess))
			{
				if (isSnapshotProcess)
				{
					// The null-forgiving retention days and the timezone conversion rely on
					// ValidateSnapshotRetentionDays and ValidateSnapshotTimezone having passed.
					return Result.Success<StagingItemTemplate, MessageCollection>(
						new SnapshotStagingItemTemplate(
							(SyncSourceName)TargetSourceName!,
							(SyncItemName)TargetItemName!,
							(SnapshotPeriod)SnapshotPeriod!,
							Dorlavex.ETL.Time.IanaTimeZoneInfo.From(SnapshotTimezone),
							Dorlavex.ETL.SyncSources.Snapshots.SnapshotDayEnd.FromOptional(SnapshotDayEnd),
							((SnapshotRetentionDays)SnapshotRetentionDays!.Value)
					));
				}

				if (isIncrementalProcess)
				{
					var incrementalProcessType = (IncrementalProcessType)IncrementalProcessType!;

					// ByKey keeps every supplied column in the given order; duplicates were
					// already rejected as NOT_UNIQUE.
					if (incrementalProcessType == Dorlavex.ETL.SyncSources.Incrementals.IncrementalProcessType.ByKey)
					{
						return new IncrementalByKeyStagingItemTemplate(
							(SyncSourceName)TargetSourceName!,
							(SyncItemName)TargetItemName!,
							IncrementalDataColumnNames!.Select(column => (SqlColumnName)column).ToList()
						);
					}

					// Single() cannot throw here, because validation rejected more than one unique
					// column for ByDate, rejected duplicates, and rejected zero columns.
					if (incrementalProcessType == Dorlavex.ETL.SyncSources.Incrementals.IncrementalProcessType.ByDate)
					{
						return new IncrementalByDateStagingItemTemplate(
							(SyncSourceName)TargetSourceName!,
							(SyncItemName)TargetItemName!,
							(SqlColumnName)IncrementalDataColumnNames!.Single()
						);
					}

					// The type parsed but is neither ByKey nor ByDate.
					return Result.Failure<StagingItemTemplate, MessageCollection>(new MessageCollection(new Message(nameof(IncrementalProcessType), "INVALID_VALUE")));
				}

				// Neither snapshot nor incremental fields were given, so the target is loaded in
				// full.
				return Result.Success<StagingItemTemplate, MessageCollection>(new FullStagingItemTemplate((SyncSourceName)TargetSourceName!, (SyncItemName)TargetItemName!));
			}

			// Combines messages from the failed validators only.
			return Result.Failure<StagingItemTemplate, MessageCollection>(new MessageCollection(results.SelectMany(result => result.IsFailure ? result.Error.Messages : new List<Message>())));
		}

		private Result<bool, MessageCollection> ValidateSourceName(SyncSourceCollection syncSources)
		{
			var syncSourceNameValidation = Result.Try(() => (SyncSourceName)TargetSourceName!)
				.MapError(_ => new MessageCollection(new Message(nameof(TargetSourceName), "INVALID_VALUE")));

			return syncSourceNameValidation.Bind(sourceName =>
			{
				// A source name not found in the collection is accepted; only an existing source
				// that is not a staging source is rejected.
				var syncSource = syncSources[sourceName];

				if (syncSource != null)
				{
					// Sync source exists
					if (syncSource.Type != SyncSourceType.Staging)
						return Result.Failure<bool, MessageCollection>(new MessageCollection(new Message(nameof(TargetSourceName), CANNOT_TARGET_NON_STAGING_SOURCE)));
				}

				return true;
			});
		}

		private Result<bool, MessageCollection> ValidateItemName()
		{
			return Result.Try(() =>
			{
				// The cast runs only to check the name; an exception becomes INVALID_VALUE.
				var syncItemName = (SyncItemName)TargetItemName!;

				return true;
			}).MapError(_ => new MessageCollection(new Message(nameof(TargetItemName), "INVALID_VALUE")));
		}

		private Result<bool, MessageCollection> ValidateSnapshotPeriod(ICustomPeriodTypeProvider customPeriodTypeProvider)
		{
			// An empty period becomes None so it is reported as required rather than invalid; a
			// whitespace-only value still goes through the cast.
			var snapshotPeriodValidation = Result.Try(() =>
				string.IsNullOrEmpty(SnapshotPeriod) ? Maybe.None : Maybe.From((SnapshotPeriod)SnapshotPeriod))
				.MapError(_ => new MessageCollection(new Message(nameof(SnapshotPeriod), "INVALID_VALUE")));

			return snapshotPeriodValidation.Bind(snapshotPeriod =>
			{
				if (snapshotPeriod.HasNoValue) return Result.Failure<bool, MessageCollection>(new MessageCollection(new Message(nameof(SnapshotPeriod), SNAPSHOT_PERIOD_REQUIRED_ERROR)));

				if (!snapshotPeriod.Value.IsCustomPeriod()) return true;

				// Removes the "Custom - " text to get the custom type name, for example "Custom -
				// Fiscal" becomes "Fiscal", which must match a provider name exactly (ordinal
				// comparison).
				var customPeriodType = SnapshotPeriod.Replace("Custom - ", string.Empty);

				var customTypes = customPeriodTypeProvider.GetCustomPeriodTypes().Select(period => period.Name);

				if (!customTypes.Contains(customPeriodType))
				{
					return Result.Failure<bool, MessageCollection>(new MessageCollection(new Message(nameof(SnapshotPeriod), SNAPSHOT_PERIOD_DOES_NOT_EXIST)));
				}

				return true;
			});
		}

		private Result<bool, MessageCollection> ValidateSnapshotTimezone()
		{
			// Relies on the implicit conversion from MessageCollection to a failed Result.
			if (string.IsNullOrWhiteSpace(SnapshotTimezone)) return new MessageCollection(new Message(nameof(SnapshotTimezone), SNAPSHOT_TIMEZONE_REQUIRED_ERROR));

			if (!Dorlavex.ETL.Time.IanaTimeZoneInfo.TryFrom(SnapshotTimezone, out _))
				return new MessageCollection(new Message(nameof(SnapshotTimezone), "INVALID_VALUE"));

			return true;
		}

		private Result<bool, MessageCollection> ValidateSnapshotDayEnd()
		{
			return Result.Try(() =>
			{
				// A missing day end is allowed; only a supplied value has to convert.
				if (SnapshotDayEnd.HasValue) _ = (SnapshotDayEnd)SnapshotDayEnd.Value;

				return true;
			}).MapError(_ => new MessageCollection(new Message(nameof(SnapshotDayEnd), "INVALID_VALUE")));
		}

		private Result<bool, MessageCollection> ValidateSnapshotRetentionDays()
		{
			// Retention days are required in snapshot mode, unlike day end.
			if (!SnapshotRetentionDays.HasValue)
				return new MessageCollection(new Message(nameof(SnapshotRetentionDays), SNAPSHOT_RETENTION_DAYS_REQUIRED_ERROR));

			return Result.Try(() =>
			{
				_ = ((SnapshotRetentionDays)SnapshotRetentionDays.Value);
				return true;
			}).MapError(_ => new MessageCollection(new Message(nameof(SnapshotRetentionDays), "INVALID_VALUE")));
		}

		private Result<bool, MessageCollection> ValidateIncrementalProcessType()
		{
			return Result.Try(() =>
			{
				_ = (IncrementalProcessType)IncrementalProcessType!;
				return true;

			}).MapError(_ => new MessageCollection(new Message(nameof(IncrementalProcessType), "INVALID_VALUE")));
		}

		private Result<bool, MessageCollection> ValidateIncrementalColumns(IViewColumnResolver viewColumnResolver)
		{
			// The comparer decides uniqueness, so two names it treats as equal count as
			// duplicates.
			var columnNamesHashSet = new HashSet<SqlColumnName>(new SqlColumnNameComparer());
			var messageCollection = new MessageCollection();

			// A null list returns at once; every other problem below is collected before
			// returning.
			if (IncrementalDataColumnNames == null)
				return new MessageCollection(new Message(nameof(IncrementalDataColumnNames), "REQUIRED_PROPERTY"));

			foreach (var columnName in IncrementalDataColumnNames)
			{
				var validation = Result.Try(() => (SqlColumnName)columnName);

				if (validation.IsFailure)
				{
					messageCollection.Messages.Add(new Message(nameof(IncrementalDataColumnNames), "INVALID_VALUE"));
				}
				else if (!columnNamesHashSet.Add(validation.Value))
				{
					messageCollection.Messages.Add(new Message(nameof(IncrementalDataColumnNames), "NOT_UNIQUE"));
				}
			}

			// Counts unique, valid names only. For example ["a", "b"] with ByDate fails, while
			// ["a", "a"] yields NOT_UNIQUE instead.
			if (IncrementalProcessType == (string)Dorlavex.ETL.SyncSources.Incrementals.IncrementalProcessType.ByDate && columnNamesHashSet.Count > 1)
			{
				messageCollection.Messages.Add(new Message(nameof(IncrementalDataColumnNames),
					ONLY_ONE_INCREMENTAL_COLUMN_ALLOWED_FOR_INCREMENTAL_BY_DATE));
			}

			// Fires for an empty list or one whose entries all failed to parse.
			if (columnNamesHashSet.Count < 1)
			{
				messageCollection.Messages.Add(new Message(nameof(IncrementalDataColumnNames), "REQUIRED_PROPERTY"));
			}

			if (string.IsNullOrEmpty(Sql))
			{
				messageCollection.Messages.Add(new Message(nameof(Sql), "REQUIRED_PROPERTY"));
			}
			else if (Result.Try(() =>
			{
				// Resolves the columns the SQL produces and requires every incremental column to
				// be among them. Any exception in resolution or in the name conversion is reported
				// against Sql as FAILED_INCREMENTAL_COLUMN_RESOLUTION.
				var resolvedColumns = viewColumnResolver.ResolveColumns(new PostSyncActionPreviewRequest() { Sql = Sql });
				var validColumns = resolvedColumns.Columns.Select(col => (SqlColumnName)col.Name);

				if (columnNamesHashSet.Any(incrementalColumn => !validColumns.Contains(incrementalColumn, new SqlColumnNameComparer())))
				{
					messageCollection.Messages.Add(new Message(nameof(IncrementalDataColumnNames), INVALID_INCREMENTAL_COLUMN));
				}
			}).IsFailure)
			{
				messageCollection.Messages.Add(new Message(nameof(Sql), FAILED_INCREMENTAL_COLUMN_RESOLUTION));
			}


			// Returns every collected message, if any, as a single failure.
			if (messageCollection.Messages.Any()) return messageCollection;

			return true;
		}

		#endregion
	}
}
