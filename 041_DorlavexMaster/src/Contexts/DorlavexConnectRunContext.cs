/*
 * Stores and queries the runs of a Dorlavex connector through the MasterEntities data context,
 * turning EFDorlavexConnectRun rows into DorlavexConnectRun models or lighter
 * DorlavexConnectRunInfo projections. A run's progress lives in JobStatus. Create saves a run as
 * Submitted and refuses it while another run of the same connector is Submitted, Started or
 * Queued. SetToQueued, SetToFailed and Cancel then move the run on, stamping times from the
 * injected clock. Lookups by connector or version first check that the parent exists, so an
 * unknown ID throws NotFoundException instead of giving an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using CSharpFunctionalExtensions;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
namespace Dorlavex.Master.Contexts;

internal class DorlavexConnectRunContext : EntityContext<DorlavexConnectRun, EFDorlavexConnectRun>, IDorlavexConnectRunContext
{
    private IMasterEntities MasterEntities {  get; }
	private IDorlavexConnectVersionContext DorlavexConnectVersionContext { get; }
    private IDateTimeProvider DateTimeProvider {  get; }

    /// <summary>
    /// The same masterEntities instance goes to the base class and to this class, so entities
    /// loaded through base helpers such as GetEntityByID are saved by the SaveChanges calls made
    /// here.
    /// </summary>
    public DorlavexConnectRunContext(IMasterEntities masterEntities, IDateTimeProvider dateTimeProvider, IDorlavexConnectVersionContext dorlavexConnectVersionContext) : base(masterEntities)
    {
        MasterEntities = masterEntities;
        DateTimeProvider = dateTimeProvider;
        DorlavexConnectVersionContext = dorlavexConnectVersionContext;
    }

    public void Create(DorlavexConnectRun model)
    {
        // Validation runs on the caller's model before JobStatus and JobSubmitted are overwritten,
        // so any values the caller set for those two fields are checked but then discarded.
        Validate(model);

        model.JobStatus = DorlavexConnectRunStatus.Submitted;
        model.JobSubmitted = DateTimeProvider.GetDateTimeUtcNow();

        var entity = CreateEntityFromModel(model);
        var connectVersion = DorlavexConnectVersionContext.GetByIDOrThrow(entity.DorlavexConnectVersionID);
        // The new entity has not been added yet, so it cannot count itself as a running job; only
        // runs already stored for the same connector, across all of its versions, block the
        // create.
        if (IsDorlavexConnectRunning(connectVersion.DorlavexConnectID))
        {
            throw new NotValidException("DorlavexConnectRun", null, "CONNECTOR_IS_ALREADY_RUNNING");
        }

        MasterEntities.EFDorlavexConnectRuns.Add(entity);
        MasterEntities.SaveChanges();

        // The ID is copied back only after SaveChanges, once the database has assigned it to the
        // entity.
        model.ID = entity.ID;
    }

    public void Update(DorlavexConnectRun model)
    {
        Validate(model);

        var existingEntity = GetEntityByID(model.ID);

        // Copies the model onto the tracked entity, so SaveChanges writes the changed columns in
        // place rather than inserting a row.
        MapModelToEntity(model, existingEntity);
        MasterEntities.SaveChanges();
    }

    public void Delete(int id)
    {
        var entity = GetEntityByID(id);

        MasterEntities.EFDorlavexConnectRuns.Remove(entity);
        MasterEntities.SaveChanges();
    }

	public void DeleteAllForDorlavexConnect(int dorlavexConnectID)
	{
		// An unknown connector throws here; a known connector with no runs just saves with nothing
		// removed.
		ThrowIfDorlavexConnectDoesNotExist(dorlavexConnectID);

		var runs = MasterEntities.EFDorlavexConnectRuns.Where(run => run.DorlavexConnectVersion.DorlavexConnectID == dorlavexConnectID);
		MasterEntities.EFDorlavexConnectRuns.RemoveRange(runs);
		MasterEntities.SaveChanges();
	}

	public void DeleteAllForVersion(int dorlavexConnectID, int version)
	{
		ThrowIfDorlavexConnectVersionDoesNotExist(dorlavexConnectID, version);

		var runs = MasterEntities.EFDorlavexConnectRuns.Where(run => run.DorlavexConnectVersion.DorlavexConnectID == dorlavexConnectID && run.DorlavexConnectVersion.Version == version);
		MasterEntities.EFDorlavexConnectRuns.RemoveRange(runs);
		MasterEntities.SaveChanges();
	}

    public DorlavexConnectRun GetByIDOrThrow(int id)
    {
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    public DorlavexConnectRunInfo GetRunInfoByIDOrThrow(int runId)
    {
        // Projects only the job fields in the query, so the full entity is never loaded.
        // SingleOrDefault gives null when no row matches, and the ?? turns that into
        // NotFoundException.
        return EntityDBSet
            .Where(r => r.ID == runId)
            .Select(r => new DorlavexConnectRunInfo()
            {
                ID = r.ID,
                JobID = r.JobID,
                JobSubmitted = r.JobSubmitted,
                JobStarted = r.JobStarted,
                JobFinished = r.JobFinished,
                JobStatus = (DorlavexConnectRunStatus)r.JobStatus
            })
            .SingleOrDefault()
           ?? throw new NotFoundException(typeof(DorlavexConnectRunInfo), runId.ToString());
    }

    public DorlavexConnectRun GetByIDOrThrowNoCache(int runId)
    {
        // AsNoTracking returns the stored row as read from the database, not an instance the
        // context already tracks with unsaved edits, and changes to the result are not picked up
        // by SaveChanges.
        var entity = EntityDBSet.AsNoTracking().FirstOrDefault(run => run.ID == runId);
        if (entity == null)
        {
            throw new NotFoundException(typeof(DorlavexConnectRun), runId.ToString());
        }
        return CreateModelFromEntity(entity);
    }

    public override DorlavexConnectRun CreateModelFromEntity(EFDorlavexConnectRun entity)
    {
        var model = new DorlavexConnectRun();
        MapEntityToModel(entity, model);
        return model;
    }

    //Internal use only as this could retrieve a DorlavexConnectRun for a different Dorlavex Connect.
    public DorlavexConnectRun GetByJobIDOrThrow(string jobId)
    {
        // SingleOrDefault throws if two runs share the same JobID and returns null when none
        // match, which becomes NotFoundException below.
        var entity = MasterEntities.EFDorlavexConnectRuns.SingleOrDefault(run => run.JobID == jobId);
        if (entity == null)
        {
            throw new NotFoundException(typeof(DorlavexConnectRun), $"JobID={jobId}");
        }
        return CreateModelFromEntity(entity);
    }

	public IEnumerable<DorlavexConnectRun> GetAllForVersion(int dorlavexConnectID, int version, PageRequest? request = null)
	{
		// This overload finds the version by connector ID plus version number; the next overload
		// takes the version's own key and uses Find.
		ThrowIfDorlavexConnectVersionDoesNotExist(dorlavexConnectID, version);

		var query = MasterEntities.EFDorlavexConnectRuns
			.Where(r => r.DorlavexConnectVersion.Version == version && r.DorlavexConnectVersion.DorlavexConnectID == dorlavexConnectID);
		// Filtering happens in the database before paging; "ID" is the column name handed to the
		// paging helper.
		return CreateModelsFromEntities(query.ApplyPageRequestSafely(request, "ID"));
	}

	public IEnumerable<DorlavexConnectRun> GetAllForVersion(int dorlavexConnectVersionID, PageRequest? request = null)
	{
		ThrowIfDorlavexConnectVersionDoesNotExist(dorlavexConnectVersionID);

		var query = MasterEntities.EFDorlavexConnectRuns
			.Where(r => r.DorlavexConnectVersionID == dorlavexConnectVersionID);
		return CreateModelsFromEntities(query.ApplyPageRequestSafely(request, "ID"));
	}

	public IEnumerable<DorlavexConnectRun> GetAllForDorlavexConnect(int dorlavexConnectID, PageRequest? request = null)
	{
		ThrowIfDorlavexConnectDoesNotExist(dorlavexConnectID);
		var query = MasterEntities.EFDorlavexConnectRuns.Where(r => r.DorlavexConnectVersion.DorlavexConnectID == dorlavexConnectID);
		return CreateModelsFromEntities(query.ApplyPageRequestSafely(request, "ID"));
	}

    public Maybe<DorlavexConnectRunInfo> GetCurrentRunInfoForDorlavexConnect(int dorlavexConnectID)
    {
        ThrowIfDorlavexConnectDoesNotExist(dorlavexConnectID);
        // Any status other than Finished, Failed or Cancelled counts as current, and the newest
        // JobSubmitted wins. For example, a Queued run submitted at 10:00 is returned over a
        // Started run submitted at 09:00. When no run matches, FirstOrDefault yields null, which
        // the Maybe conversion turns into no value.
        return EntityDBSet
            .Where(r => r.DorlavexConnectVersion.DorlavexConnectID == dorlavexConnectID)
            .Where(r => r.JobStatus != (int)DorlavexConnectRunStatus.Finished
                && r.JobStatus != (int)DorlavexConnectRunStatus.Failed
                && r.JobStatus != (int)DorlavexConnectRunStatus.Cancelled)
            .OrderByDescending(r => r.JobSubmitted)
            .Select(r => new DorlavexConnectRunInfo()
            {
                ID = r.ID,
                JobID = r.JobID,
                JobSubmitted = r.JobSubmitted,
                JobStarted = r.JobStarted,
                JobFinished = r.JobFinished,
                JobStatus = (DorlavexConnectRunStatus)r.JobStatus,
                DorlavexConnectVersionID = r.DorlavexConnectVersionID,
                ActualBranch = r.ActualBranch,
                ActualChannel = r.ActualChannel
            })
            .FirstOrDefault();
    }

    public IEnumerable<DorlavexConnectRunInfo> GetAllRunInfoForDorlavexConnect(int dorlavexConnectID, PageRequest? request = null)
    {
        ThrowIfDorlavexConnectDoesNotExist(dorlavexConnectID);

        var query = EntityDBSet
            .Where(r => r.DorlavexConnectVersion.DorlavexConnectID == dorlavexConnectID)
            .Select(r => new DorlavexConnectRunInfo()
            {
                ID = r.ID,
                JobID = r.JobID,
                JobSubmitted = r.JobSubmitted,
                JobStarted = r.JobStarted,
                JobFinished = r.JobFinished,
                JobStatus = (DorlavexConnectRunStatus)r.JobStatus,
                DorlavexConnectVersionID = r.DorlavexConnectVersionID,
                ActualBranch = r.ActualBranch,
                ActualChannel = r.ActualChannel
            });

        // ToList runs the query now, so the result no longer depends on the context once returned.
        return query.ApplyPageRequestSafely(request, "ID").ToList();
    }

    public void Cancel(int runID, Action<string> jobServiceCancellationCallback)
    {
        var entity = GetEntityByID(runID);

        // A Submitted run has no job to stop yet, so only Started and Queued runs call back with
        // their JobID. Every other status throws before anything is changed.
        switch ((DorlavexConnectRunStatus)entity.JobStatus)
        {
            case DorlavexConnectRunStatus.Submitted:
                break;
            case DorlavexConnectRunStatus.Started:
            case DorlavexConnectRunStatus.Queued:
                // If the callback throws, the status is left as it was because SaveChanges below
                // is never reached.
                jobServiceCancellationCallback(entity.JobID!);
                break;
            default:
                throw new InvalidOperationException("Could not cancel Connector that has already finished."); 
        }
        // The status becomes Cancelled right away, and JobFinished is stamped with the current UTC
        // time, even though the job itself may still be stopping.
        entity.JobStatus = (int)DorlavexConnectRunStatus.Cancelled;
        entity.JobMessage = LanguageResources.Language.DorlavexConnectIsBeingCancelled;
        entity.JobFinished = DateTimeProvider.GetDateTimeUtcNow();
        MasterEntities.SaveChanges();
    }

    public void SetToQueued(int runId)
    {
        var entity = GetEntityByID(runId);
        entity.JobStatus = (int)DorlavexConnectRunStatus.Queued;
        // JobSubmitted is reset to the time of queuing, which changes which run
        // GetCurrentRunInfoForDorlavexConnect treats as newest.
        entity.JobSubmitted = DateTimeProvider.GetDateTimeUtcNow();
        MasterEntities.SaveChanges();
    }

    public void SetToFailed(int runId, string reason)
    {
        var entity = GetEntityByID(runId);
        entity.JobStatus = (int)DorlavexConnectRunStatus.Failed;
        entity.JobMessage = reason;
        entity.JobFinished = DateTimeProvider.GetDateTimeUtcNow();
        // Clearing JobID means GetByJobIDOrThrow no longer finds this run by its former job ID.
        entity.JobID = null;
        MasterEntities.SaveChanges();
    }

    /// <summary>
    /// Lists exactly the three statuses that IsRunning treats as active, across all connectors, and
    /// returns every match with no paging.
    /// </summary>
    public IEnumerable<DorlavexConnectRun> GetAllUnfinished()
    {
        return CreateModelsFromEntities(
            MasterEntities.EFDorlavexConnectRuns.Where(run => run.JobStatus == (int)DorlavexConnectRunStatus.Submitted
                                                         || run.JobStatus == (int)DorlavexConnectRunStatus.Started
                                                         || run.JobStatus == (int)DorlavexConnectRunStatus.Queued)
        );
    }

    private void ThrowIfDorlavexConnectVersionDoesNotExist(int dorlavexConnectID, int version)
    {
        // SingleOrDefault throws if more than one version has the same connector ID and number.
        if (MasterEntities.EFDorlavexConnectVersions
            .SingleOrDefault(v => v.DorlavexConnectID == dorlavexConnectID && v.Version == version) == null)
        {
            throw new NotFoundException(typeof(DorlavexConnectVersion));
        }
    }

	private void ThrowIfDorlavexConnectVersionDoesNotExist(int dorlavexConnectVersionID)
	{
		if (MasterEntities.EFDorlavexConnectVersions.Find(dorlavexConnectVersionID) == null)
		{
			throw new NotFoundException(typeof(DorlavexConnectVersion));
		}
	}

	private void ThrowIfDorlavexConnectDoesNotExist(int dorlavexConnectID)
    {
        if (MasterEntities.EFDorlavexConnects
                .SingleOrDefault(pc => pc.ID == dorlavexConnectID) == null)
        {
            throw new NotFoundException(typeof(DorlavexConnect));
        }
    }

    protected override void MapModelToEntity(DorlavexConnectRun model, EFDorlavexConnectRun entity)
    {
        base.MapModelToEntity(model, entity);

        // The model carries the status as DorlavexConnectRunStatus, while the entity stores the
        // integer cast from it. MapEntityToModel reverses the same cast.
        entity.JobStatus = (int)model.JobStatus;
    }

    protected override void MapEntityToModel(EFDorlavexConnectRun entity, DorlavexConnectRun model)
    {
        base.MapEntityToModel(entity, model);

        model.JobStatus = (DorlavexConnectRunStatus)entity.JobStatus;
    }

    private void Validate(DorlavexConnectRun model)
    {
        // All validation messages are joined with newlines into a single ValidationException, so
        // the caller sees every failure at once.
        var validationMessages = ValidateModel(model);
        if (validationMessages.Any())
        {
            throw new ValidationException(string.Join(Environment.NewLine, validationMessages.Select(m => m.ToString())));
        }
    }

    private bool IsDorlavexConnectRunning(int dorlavexConnectID)
    {
        // Loads every run of the connector and maps each to a model before checking status in
        // memory, so the cost grows with the connector's run history. The null check on
        // DorlavexConnectVersion skips runs with no loaded version.
        return MasterEntities.EFDorlavexConnectRuns
            .Where(r => r.DorlavexConnectVersion != null && r.DorlavexConnectVersion.DorlavexConnectID == dorlavexConnectID)
            .AsEnumerable()
            .Select(CreateModelFromEntity)
            .Any(IsRunning);
    }

    /// <summary>
    /// These three statuses match the ones listed in GetAllUnfinished; Finished, Failed and
    /// Cancelled are not running.
    /// </summary>
    private bool IsRunning(DorlavexConnectRun model)
    {
        return model.JobStatus == DorlavexConnectRunStatus.Started
            || model.JobStatus == DorlavexConnectRunStatus.Submitted
            || model.JobStatus == DorlavexConnectRunStatus.Queued;
    }
}
