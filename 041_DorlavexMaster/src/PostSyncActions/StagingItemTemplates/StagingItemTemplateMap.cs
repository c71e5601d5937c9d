/*
 * Converts staging item templates between their persisted entity form and the domain template
 * subtypes (snapshot, incremental by key, incremental by date, full). ToModel reads the entity's
 * nullable columns to pick a subtype, and UpdateDTO writes a template back into an entity.
 * ToFlattenedLoadConfigData reuses UpdateDTO on a new entity. The encodings are symmetric: column
 * names are stored as a JSON string list, which ToModel parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;
using Dorlavex.ETL.SyncSources.Incrementals;
using Dorlavex.ETL.SyncSources.Snapshots;
using Dorlavex.ETL.Time;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.PostSyncActions.StagingItemTemplates
{
	public static class StagingItemTemplateMap
	{
		public static Result<IList<StagingItemTemplate>> ToModel(this IEnumerable<EFStagingItemTemplate> dtos)
		{
			// Select is lazy, so a mapping exception is only thrown while the foreach enumerates
			// it; that happens inside Result.Try, which turns it into a failed Result instead of
			// letting it escape.
			var templates = dtos.Select(ToModel);
			var collection = new List<StagingItemTemplate>();

			var result = Result.Try(() =>
			{
				foreach (var t in templates)
				{
					collection.Add(t);
				}
			});

			if (result.IsFailure)
				return result.ConvertFailure<IList<StagingItemTemplate>>();

			return Result.Success((IList<StagingItemTemplate>)collection);
		}

		public static StagingItemTemplate ToModel(this EFStagingItemTemplate dto)
		{
			// The checks run in a fixed order: a non-empty SnapshotPeriod wins even if
			// IncrementalProcessType is also set, and a row with neither becomes a
			// FullStagingItemTemplate.
			if (!string.IsNullOrEmpty(dto.SnapshotPeriod))
			{
				return new SnapshotStagingItemTemplate((SyncSourceName)dto.TargetSourceName!, (SyncItemName)dto.TargetItemName!,
					(SnapshotPeriod)dto.SnapshotPeriod!, IanaTimeZoneInfo.From(dto.SnapshotTimezone!),
					SnapshotDayEnd.FromOptional(dto.SnapshotDayEnd),
					dto.SnapshotRetentionDays.HasValue
						? SnapshotRetentionDays.From(dto.SnapshotRetentionDays.Value)
						: Maybe<SnapshotRetentionDays>.None);
			}

			if (!string.IsNullOrEmpty(dto.IncrementalProcessType))
			{
				var incrementalType = (IncrementalProcessType)dto.IncrementalProcessType!;
				if (incrementalType == IncrementalProcessType.ByKey)
				{
					// The JSON holds a string list, e.g. ["OrderId","LineNo"], and each entry
					// becomes one key column.
					var columns = JsonConvert.DeserializeObject<List<string>>(dto.IncrementalDataColumnNamesJSON!);
					return new IncrementalByKeyStagingItemTemplate((SyncSourceName)dto.TargetSourceName!, (SyncItemName)dto.TargetItemName!,
						columns!.Select(columnName => (SqlColumnName)columnName).ToList());
				}

				if (incrementalType == IncrementalProcessType.ByDate)
				{
					var columns = JsonConvert.DeserializeObject<List<string>>(dto.IncrementalDataColumnNamesJSON!);
					// Single requires exactly one column in the JSON list; an empty or multi-entry
					// list throws, which the collection overload reports as a failure.
					return new IncrementalByDateStagingItemTemplate((SyncSourceName)dto.TargetSourceName!, (SyncItemName)dto.TargetItemName!,
						(SqlColumnName)columns!.Single());
				}

				// Reached for any process type value other than ByKey or ByDate.
				throw new NotSupportedException(
					$"Incremental process type {dto.IncrementalProcessType} not supported for staging items");
			}

			return new FullStagingItemTemplate((SyncSourceName)dto.TargetSourceName!, (SyncItemName)dto.TargetItemName!);
		}

		public static void UpdateDTO(this StagingItemTemplate template, EFStagingItemTemplate dto)
		{
			// Rejects unknown subtypes before any entity field is written, so a failed call leaves
			// the entity unchanged.
			switch (template)
			{
				case IncrementalByKeyStagingItemTemplate _:
				case IncrementalByDateStagingItemTemplate _:
				case SnapshotStagingItemTemplate _:
				case FullStagingItemTemplate _:
					break;

				default:
					throw new NotSupportedException($"Cannot map staging template of type {template.GetType()}");
			}

			dto.TargetSourceName = (string)template.TargetSourceName;
			dto.TargetItemName = (string)template.TargetItemName;

			if (template is SnapshotStagingItemTemplate snapshot)
			{
				dto.SnapshotPeriod = (string)snapshot.SnapshotPeriod;
				dto.SnapshotTimezone = snapshot.SnapshotTimezone.Id;
				dto.SnapshotDayEnd = snapshot.SnapshotDayEnd.HasValue ? (TimeSpan)snapshot.SnapshotDayEnd.Value : (TimeSpan?)null;
				dto.SnapshotRetentionDays =
					snapshot.SnapshotRetentionDays.HasValue ? (int)snapshot.SnapshotRetentionDays.Value : (int?)null;
			}
			else
			{
				// Snapshot columns are nulled for other subtypes, so an entity that switches kind
				// does not keep old values that ToModel would read as a snapshot.
				dto.SnapshotPeriod = null;
				dto.SnapshotTimezone = null;
				dto.SnapshotDayEnd = null;
				dto.SnapshotRetentionDays = null;
			}

			if (template is IncrementalByKeyStagingItemTemplate incrementalByKey)
			{
				dto.IncrementalProcessType = (string)IncrementalProcessType.ByKey;
				dto.IncrementalDataColumnNamesJSON = JsonConvert.SerializeObject(incrementalByKey.IncrementalKeyColumns);
			}
			else if (template is IncrementalByDateStagingItemTemplate incrementalByDate)
			{
				dto.IncrementalProcessType = (string)IncrementalProcessType.ByDate;
				// Stored as a one-element array so that ToModel's Single() reads it back.
				dto.IncrementalDataColumnNamesJSON = JsonConvert.SerializeObject(new[] {incrementalByDate.IncrementalKeyColumn});
			}
			else
			{
				dto.IncrementalProcessType = null;
				dto.IncrementalDataColumnNamesJSON = null;
			}
		}

		public static IFlattenedLoadConfigData ToFlattenedLoadConfigData(this StagingItemTemplate template)
		{
			// The assignment to the interface return type shows that the entity type implements
			// IFlattenedLoadConfigData, so the filled entity is returned directly.
			EFStagingItemTemplate dto = new EFStagingItemTemplate();
			UpdateDTO(template, dto);
			return dto;
		}
	}
}
