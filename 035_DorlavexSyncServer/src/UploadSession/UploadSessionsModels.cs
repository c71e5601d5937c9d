/*
 * Gathers the issues raised while an upload session is handled, and the status changes those
 * issues cause on its item processing tasks. Every report is added to a set. An item report also
 * marks its reporting task as failed, but only when that task is in the session's dictionary. The
 * file also defines string value objects that Vogen checks on creation, and trims those whose
 * length is limited.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Util;
using Shared.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using Vogen;

namespace Dorlavex.Sync.Server.UploadSession;

public class UploadSessionForNewIssues
{
    /// <summary>
    /// Issue details are value objects, so a detail reported twice with the same text is stored
    /// only once.
    /// </summary>
    private readonly ISet<IssueDetail> _newIssues = new HashSet<IssueDetail>();

    internal UploadSessionForNewIssues(long uploadSessionID, int sourceID, bool isTerminationAlreadyForcedForThisSession, IReadOnlyDictionary<long, ItemProcessingTaskForStatusChange> itemProcessingTasksByID)
    {
        ID = uploadSessionID;
        SourceID = sourceID;
        IsTerminationAlreadyForcedForThisSession = isTerminationAlreadyForcedForThisSession;
        ItemProcessingTasksByID = itemProcessingTasksByID;
    }

    public long ID { get; }
    public int SourceID { get; }
    public bool IsTerminationAlreadyForcedForThisSession { get; }
    public IReadOnlyDictionary<long, ItemProcessingTaskForStatusChange> ItemProcessingTasksByID { get; }

    public IEnumerable<IssueDetail> NewIssues => _newIssues;

    /// <summary>
    /// If reporterTaskID is not among ItemProcessingTasksByID, the issue is still recorded and no
    /// task changes status.
    /// </summary>
    public void ReportItemIssue(IssueDetail issueDetail, long reporterTaskID)
    {
        _newIssues.Add(issueDetail);

        GetItemProcessingTaskByIdOrNone(reporterTaskID)
            .Execute(itemProcessingTask => itemProcessingTask.SetToFailed());
    }

    public void ReportSourceIssue(IssueDetail issueDetail)
    {
        _newIssues.Add(issueDetail);
    }

    private Maybe<ItemProcessingTaskForStatusChange> GetItemProcessingTaskByIdOrNone(long taskID)
    {
        return ItemProcessingTasksByID.TryGetValue(taskID, out var itemProcessingTask)
               ? itemProcessingTask
               : Maybe<ItemProcessingTaskForStatusChange>.None;
    }
}
    
/// <summary>
/// Holds a task's original status next to any new status, so callers can tell whether it changed.
/// </summary>
public class ItemProcessingTaskForStatusChange
{
    internal ItemProcessingTaskForStatusChange(long itemProcessingTaskID,
                                               ProcessingTaskStatus originalStatus,
                                               IClock clock)
    {
        ID = itemProcessingTaskID;
        OriginalStatus = originalStatus;
        Clock = clock;
    }

    public long ID { get; }
    public ProcessingTaskStatus OriginalStatus { get; }

    /// <summary>
    /// Stays None until SetToFailed is called, which is the only change made here.
    /// </summary>
    public Maybe<ProcessingTaskStatus> NewStatus { get; private set; } = Maybe<ProcessingTaskStatus>.None;
    public DateTime? CompleteTime { get; private set; }

    private IClock Clock { get; }

    public void SetToFailed()
    {
        NewStatus = ProcessingTaskStatus.Failed;
        // Read from the injected clock, so tests can fix the time; calling SetToFailed again
        // replaces it with the later time.
        CompleteTime = Clock.UtcNow.DateTime;
    }
}

internal static class EFUploadSessionExtensions
{
    /// <summary>
    /// Item sessions whose ItemProcessingTask is null are skipped, so every task returned is
    /// non-null.
    /// </summary>
    public static IEnumerable<EFItemProcessingTask> GetItemProcessingTaskEntities(this EFUploadSession uploadSessionEntity)
    => uploadSessionEntity.ItemUploadSessions
                          .Select(itemSession => itemSession.ItemProcessingTask)
                          .Where(itemTask => itemTask != null);
}

[ValueObject(typeof(string), conversions: Conversions.SystemTextJson | Conversions.TypeConverter)]
public readonly partial struct RequeueReason
{
    /// <summary>
    /// Null is rejected, and so is whitespace-only text: for example, "  " trims to length 0 and is
    /// invalid.
    /// </summary>
    private static Validation Validate(string value)
    => value switch
       {
           null => Validation.Invalid("Requeue reason cannot be null."),
           { } when value.Trim().Length == 0 => Validation.Invalid("Requeue reason cannot be empty or white spaces."),
           _ => Validation.Ok,
       };

    /// <summary>
    /// Text longer than REQUEUE_REASON_MAX_LENGTH is shortened by FriendlyTruncateIfOverLimit.
    /// </summary>
    private static string NormalizeInput(string input) => input.FriendlyTruncateIfOverLimit(EFItemProcessingTask.REQUEUE_REASON_MAX_LENGTH);
}

[ValueObject(typeof(string), conversions: Conversions.SystemTextJson | Conversions.TypeConverter)]
public readonly partial struct IssueDetail
{
    private static Validation Validate(string value)
    => value switch
       {
           null => Validation.Invalid("Issue detail cannot be null."),
           { } when value.Trim().Length == 0 => Validation.Invalid("Issue detail cannot be empty or white spaces."),
           _ => Validation.Ok,
       };

    /// <summary>
    /// Text longer than DETAIL_MAX_LENGTH is shortened in the same way as requeue reasons.
    /// </summary>
    private static string NormalizeInput(string input) => input.FriendlyTruncateIfOverLimit(EFUploadSessionIssue.DETAIL_MAX_LENGTH);
}

[ValueObject(typeof(string), conversions: Conversions.SystemTextJson | Conversions.TypeConverter)]
[Instance("Queued", "Queued", "")]
[Instance("Processing", "Processing", "")]
[Instance("Complete", "Complete", "")]
[Instance("Failed", "Failed", "")]
[Instance("Cancelled", "Cancelled", "")]
public readonly partial struct ProcessingTaskStatus
{
    /// <summary>
    /// Has to list the same names as the Instance attributes above, or a named instance would fail
    /// validation.
    /// </summary>
    public static List<string> ValidStrings { get; } = new() { "Queued", "Processing", "Complete", "Failed", "Cancelled" };

    /// <summary>
    /// List.Contains compares strings exactly and with case, so "queued" is invalid while "Queued"
    /// passes.
    /// </summary>
    private static Validation Validate(string value)
    => ValidStrings.Contains(value)
           ? Validation.Ok
           : Validation.Invalid($"Status '{value}' is not one of {string.Join(", ", ValidStrings)}.");
}
