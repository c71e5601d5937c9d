/*
 * Keeps an append-only history of numbered versions for each connect record: every write adds a
 * row whose Version is one above the current highest for that DorlavexConnectID. Create adds a row
 * with no link to earlier ones and, by default, copies the named bundle's default configuration
 * onto the version and its default parameters onto the connector saved through
 * ConnectorRepository. CreateBasedOnVersion adds a row linked to an earlier one through
 * PreviousVersionID, and refuses when Branch, Bundle, Channel and Configuration all match that
 * earlier row. Revert feeds an old version into CreateBasedOnVersion, linked to the latest one.
 * Models are built through CreateModelFromEntity, which looks up ModifiedByName from the user
 * context.
 */
#nullable enable
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Edit;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

internal class DorlavexConnectVersionContext :
    EntityContext<DorlavexConnectVersion, EFDorlavexConnectVersion>,
    IDorlavexConnectVersionContext
{
    public DorlavexConnectVersionContext(
        IMasterEntities masterEntities,
        IAuthorisationRequestor user,
        IDateTimeProvider dateTimeProvider,
        IDorlavexConnectMetadataContext dorlavexConnectMetadataContext,
        IConnectorRepository connectorRepository,
        IUnauthenticatedUserContext unauthenticatedUserContext
    ) : base(masterEntities)
    {
        MasterEntities = masterEntities;
        User = user;
        DateTimeProvider = dateTimeProvider;
        DorlavexConnectMetadataContext = dorlavexConnectMetadataContext;
        ConnectorRepository = connectorRepository;
        UnauthenticatedUserContext = unauthenticatedUserContext;
    }

    private IMasterEntities MasterEntities { get; }

    private IAuthorisationRequestor User { get; }

    private IDateTimeProvider DateTimeProvider { get; }

    private IDorlavexConnectMetadataContext DorlavexConnectMetadataContext { get; }

    private IConnectorRepository ConnectorRepository { get; }

    private IUnauthenticatedUserContext UnauthenticatedUserContext { get; }

    /// <summary>
    /// Serialising an empty dictionary gives an empty JSON object; both create paths store this on
    /// the version row, and Create writes any bundle default parameters to the connector instead.
    /// </summary>
    private string NO_PARAMETERS = JsonSerializer.Serialize(new Dictionary<string, object>());

    /// <summary>
    /// Validation runs before any lookup or write, so an invalid model throws with nothing saved.
    /// </summary>
    public void Create(DorlavexConnectVersion model, bool installDefaultParametersAndConfiguration = true)
    {
        Validate(model);

        // The number continues the existing sequence even though PreviousVersionID is cleared:
        // with versions 1, 2 and 3 already stored, this row becomes version 4 with no link back to
        // 3.
        model.Version = GetNextVersionNumber(model.DorlavexConnectID);
        model.PreviousVersionID = null;
        model.ModifiedAt = DateTimeProvider.GetDateTimeUtcNow();
        model.ModifiedBy = User.ID;
        model.ModifiedByName = User.Username;

        // The connector must exist before anything is written. The cast relies on connector IDs
        // and DorlavexConnectID sharing the same integer.
        var connectorForEditingResult = ConnectorRepository.GetForEditing((ConnectorId)model.DorlavexConnectID);
        // Any failure to load the connector is reported as a missing DorlavexConnect, whatever the
        // underlying error.
        if (connectorForEditingResult.IsFailure)
        {
            throw new NotFoundException(typeof(DorlavexConnect));
        }

        var connectorForEditing = connectorForEditingResult.Value;

        model.Parameters = NO_PARAMETERS;

        // When false, Configuration keeps whatever the caller supplied and the connector's
        // parameters stay as loaded, but the connector is still saved below.
        if (installDefaultParametersAndConfiguration)
        {
            var bundle = DorlavexConnectMetadataContext.GetBundleByName(model.Bundle);

            if (bundle is null)
            {
                throw new NotFoundException(typeof(DorlavexConnectBundle), model.Bundle);
            }

            model.Configuration = JsonSerializer.Serialize(bundle.DefaultConfiguration);

            // A conversion failure throws before the connector save below, so the connector is
            // left unsaved.
            var connectorParameterResult = ConnectorParameterMap.ToModel(bundle.DefaultParameters);

            if (connectorParameterResult.IsFailure)
            {
                throw new ValidationException(connectorParameterResult.Error);
            }

            connectorForEditing.Parameters = connectorParameterResult.Value;
        }

        // The connector is saved first and the version row second; these are two separate write
        // calls.
        ConnectorRepository.Save(connectorForEditing);

        var entity = CreateEntityFromModel(model);
        MasterEntities.EFDorlavexConnectVersions.Add(entity);
        MasterEntities.SaveChanges();

        // The generated ID is read back from the entity after SaveChanges.
        model.ID = entity.ID;
    }

    /// <summary>
    /// The row is found by connect ID and version number, not by row ID, and the connect itself is
    /// not checked first, so a missing connect throws the version-type NotFoundException.
    /// </summary>
    public void Delete(int dorlavexConnectID, int version)
    {
        var versionEntity = GetEntityByVersionOrDefault(dorlavexConnectID, version);

        if (versionEntity == null)
        {
            throw new NotFoundException(typeof(DorlavexConnectVersion));
        }

        MasterEntities.EFDorlavexConnectVersions.Remove(versionEntity);
        MasterEntities.SaveChanges();
    }

    /// <summary>
    /// The checks run in a fixed order: model validation, then the change check, then the
    /// PreviousVersionID null check. HasModelChanged returns true for a null PreviousVersionID, so
    /// that case gets past the change check and is caught by the null check.
    /// </summary>
    public void CreateBasedOnVersion(DorlavexConnectVersion existingModel)
    {
        Validate(existingModel);

        if (!HasModelChanged(existingModel))
        {
            throw new NotModifiedException(typeof(DorlavexConnectVersion), existingModel.PreviousVersionID.ToString());
        }

        if (!existingModel.PreviousVersionID.HasValue)
        {
            throw new ValidationException("PreviousVersionID cannot be null");
        }

        // The returned model is discarded; the call serves only as the lookup of the previous
        // version.
        GetByIDOrThrow(existingModel.PreviousVersionID.Value);

        var entity = CreateEntityFromModel(existingModel);
        // The version number is recomputed here, so any Version on the incoming model is ignored.
        entity.Version = GetNextVersionNumber(entity.DorlavexConnectID);
        entity.ModifiedAt = DateTimeProvider.GetDateTimeUtcNow();
        entity.ModifiedBy = User.ID;
        entity.Parameters = NO_PARAMETERS;
        MasterEntities.EFDorlavexConnectVersions.Add(entity);
        MasterEntities.SaveChanges();

        // Assigning to the model to signify success
        existingModel.PreviousVersionID = entity.PreviousVersionID;
        existingModel.Version = entity.Version;
        existingModel.ModifiedAt = entity.ModifiedAt;
        existingModel.ModifiedBy = entity.ModifiedBy;
        existingModel.ModifiedByName = User.Username;
        existingModel.Parameters = entity.Parameters;
        // The caller's model now mirrors the stored row, including its new ID and version number.
        existingModel.ID = entity.ID;
    }

    /// <summary>
    /// The latest version is read before the copy is built, because the copy is linked to it and
    /// compared against it. Example: with versions 1 to 3, reverting to 2 copies version 2, links
    /// it to version 3, and stores it as version 4 only if Branch, Bundle, Channel or Configuration
    /// differ from version 3. Reverting to the latest version itself therefore raises
    /// NotModifiedException.
    /// </summary>
    public void Revert(int dorlavexConnectID, int version)
    {
        var latestVersion = GetLatestForDorlavexConnectOrThrow(dorlavexConnectID);
        var existingModel = GetByVersionOrThrow(dorlavexConnectID, version);

        // Prepare previous version to copy
        existingModel.Comment = string.Format(Language.RevertedToVersion_, existingModel.Version);
        existingModel.PreviousVersionID = latestVersion.ID;

        // Create a new version basically a copy of the previous version
        CreateBasedOnVersion(existingModel);
    }

    public DorlavexConnectVersion GetByIDOrThrow(int versionID)
    {
        var versionEntity = GetEntityByID(versionID);
        return CreateModelFromEntity(versionEntity);
    }

    public DorlavexConnectVersion GetByRunIDOrThrow(int runID)
    {
        // The run is followed to its version in one query; a missing run and a run with no version
        // both give null.
        var versionEntity = MasterEntities.EFDorlavexConnectRuns
            .Where(run => run.ID == runID)
            .Select(run => run.DorlavexConnectVersion)
            .SingleOrDefault();

        if (versionEntity == null)
        {
            throw new NotFoundException(typeof(DorlavexConnectVersion));
        }

        return CreateModelFromEntity(versionEntity);
    }

    /// <summary>
    /// A connect that exists but has no versions is reported here as a missing DorlavexConnect.
    /// </summary>
    public DorlavexConnectVersion GetLatestForDorlavexConnectOrThrow(int dorlavexConnectID)
    {
        var entity = GetLatestForDorlavexConnectOrDefault(dorlavexConnectID);

        if (entity == null)
        {
            throw new NotFoundException(typeof(DorlavexConnect), dorlavexConnectID.ToString());
        }

        return entity;
    }

    public DorlavexConnectVersion? GetLatestForDorlavexConnectOrDefault(int dorlavexConnectID)
    {
        // "Latest" means the highest Version number, not the highest row ID.
        var versionEntity = MasterEntities.EFDorlavexConnectVersions
            .Where(v => v.DorlavexConnectID == dorlavexConnectID)
            .OrderByDescending(v => v.Version)
            .FirstOrDefault();

        if (versionEntity == null)
        {
            return null;
        }

        return CreateModelFromEntity(versionEntity);
    }

    public DorlavexConnectVersion GetByVersionOrThrow(int dorlavexConnectID, int version)
    {
        // Checking the connect first lets callers tell a missing connect from a missing version by
        // the exception's type.
        ThrowIfDorlavexConnectDoesNotExist(dorlavexConnectID);

        var versionEntity = GetEntityByVersionOrDefault(dorlavexConnectID, version);

        if (versionEntity == null)
        {
            throw new NotFoundException(typeof(DorlavexConnectVersion));
        }

        return CreateModelFromEntity(versionEntity);
    }

    public IEnumerable<DorlavexConnectVersion> GetAllForDorlavexConnect(
        int dorlavexConnectID,
        PageRequest? request = null
    )
    {
        // Because the connect is checked first, an existing connect with no versions gives an
        // empty list rather than an exception.
        ThrowIfDorlavexConnectDoesNotExist(dorlavexConnectID);

        var versionsQueryable = MasterEntities.EFDorlavexConnectVersions
            .Where(v => v.DorlavexConnectID == dorlavexConnectID);

        var listable = versionsQueryable.ApplyPageRequestSafely(request, nameof(EFDorlavexConnectVersion.ID));

        return CreateModelsFromEntities(listable);
    }

    private EFDorlavexConnectVersion? GetEntityByVersionOrDefault(int dorlavexConnectID, int version)
    {
        // SingleOrDefault throws if more than one row shares the same connect ID and version
        // number.
        return MasterEntities.EFDorlavexConnectVersions
            .SingleOrDefault(v => v.DorlavexConnectID == dorlavexConnectID && v.Version == version);
    }

    private void ThrowIfDorlavexConnectDoesNotExist(int dorlavexConnectID)
    {
        var dorlavexConnect = MasterEntities.EFDorlavexConnects.Find(dorlavexConnectID);

        if (dorlavexConnect == null)
        {
            throw new NotFoundException(typeof(DorlavexConnect));
        }
    }

    /// <summary>
    /// Only Branch, Bundle, Channel and Configuration are compared; changes to Comment or
    /// Parameters alone count as unchanged.
    /// </summary>
    private bool HasModelChanged(DorlavexConnectVersion model)
    {
        if (!model.PreviousVersionID.HasValue)
        {
            return true;
        }

        var previouslySavedVersion = GetEntityByID(model.PreviousVersionID);

        return model.Branch != previouslySavedVersion.Branch
            || model.Bundle != previouslySavedVersion.Bundle
            || model.Channel != previouslySavedVersion.Channel
            || model.Configuration != previouslySavedVersion.Configuration;
    }

    private int GetNextVersionNumber(int dorlavexConnectID)
    {
        // DefaultIfEmpty makes Max return 0 when there are no rows, so the first version is 1.
        // With versions 1, 2 and 5, the next is 6. Reading the maximum and inserting the new row
        // are separate statements.
        var latestVersionNumber = MasterEntities.EFDorlavexConnectVersions
            .Where(v => v.DorlavexConnectID == dorlavexConnectID)
            .Select(v => v.Version)
            .DefaultIfEmpty()
            .Max();

        return ++latestVersionNumber;
    }

    private void Validate(DorlavexConnectVersion model)
    {
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            // All validation messages are joined with newlines into one exception.
            throw new ValidationException(string.Join(System.Environment.NewLine, messages.Select(m => m.ToString())));
        }
    }

    /// <summary>
    /// Every model built through this override gets its ModifiedByName refreshed from the user
    /// record.
    /// </summary>
    public override DorlavexConnectVersion CreateModelFromEntity(EFDorlavexConnectVersion entity)
    {
        var version = base.CreateModelFromEntity(entity);
        return ApplyModifiedByName(version);
    }

    /// <summary>
    /// One user lookup is made per model. If ModifiedBy is empty or the user is not found, the name
    /// set by the base mapping is kept.
    /// </summary>
    private DorlavexConnectVersion ApplyModifiedByName(DorlavexConnectVersion version)
    {
        if (version.ModifiedBy.HasValue)
        {
            var user = this.UnauthenticatedUserContext.GetByID(version.ModifiedBy.Value);
            if (user != null)
            {
                version.ModifiedByName = user.Username;
            }
        }

        return version;
    }
}
