/*
 * Creates, updates, lists and deletes groupings on a database design; a grouping is a
 * parent-dimension data item tagged with a correlation id, plus the child dimensions that carry
 * the same id, each mapped to a column of a data-pool item. Each write loads the latest design
 * from the repository, changes it through a DesignFacade built over the design and the connection
 * cache, saves it with a change-log reason, and reads the grouping back from a new facade. The
 * Result chain stops at the first failure, so no save happens once an earlier step fails. The file
 * also wraps project measures and hands out new integer ids above every existing one.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Abstractions.DTO;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Server;
using Shared.FunctionalExtensions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Design;

class GroupingService : IGroupingService
{
    private readonly IDesignRepository _designRepository;
    private readonly ISyncSqlConnectionCache _connectionCache;
    private readonly IDataPool _dataPool;

    public GroupingService(IDesignRepository designRepository, ISyncSqlConnectionCache connectionCache, IDataPool dataPool)
    {
        _designRepository = designRepository;
        _connectionCache = connectionCache;
        _dataPool = dataPool;
    }

    /// <summary>
    /// A new correlation id is generated for each create. The range variable named design holds the
    /// parent dimension re-read after the save, which GetDataItem and GetCorrelatedChildDimensions
    /// then work on.
    /// </summary>
    public Result<GroupingResponse> CreateGrouping(DatabaseId databaseId, Guid parentDimensionGlobalId, GroupingRequest request) =>
        from design in GetDesign(databaseId)
            .Bind(design => MapChildDimensions(design, parentDimensionGlobalId, request, Guid.NewGuid()))
            .Bind(design => SaveDesign(databaseId, design, MasterConstants.Designer.ChangeLog.ChangeLogChildDimensionsCreatedAndMappedByInternalApi))
            .Bind(design => GetParentDimension(parentDimensionGlobalId, GetDesignFacade(design)))
        from dataItem in GetDataItem(design, request.MappingItemId)
        select GetCorrelatedChildDimensions(design, dataItem);

    /// <summary>
    /// Rebuilds a grouping in place: the old data item and its children are removed, then mapping
    /// runs again with the same correlation id, so callers keep the id they already hold.
    /// </summary>
    public Result<GroupingResponse> UpdateGrouping(DatabaseId databaseId, Guid parentDimensionGlobalId, Guid correlationId,
        GroupingRequest request) =>
        from design in GetDesign(databaseId)
            .Bind(design => DeleteMappedChildDimensions(design, parentDimensionGlobalId, correlationId))
            .Bind(design => MapChildDimensions(design, parentDimensionGlobalId, request, correlationId)
                .Bind(design => SaveDesign(databaseId, design, MasterConstants.Designer.ChangeLog.ChangeLogChildDimensionsAndMappingsUpdatedByInternalApi)))
            .Bind(design => GetParentDimension(parentDimensionGlobalId, GetDesignFacade(design)))
        from dataItem in GetDataItem(design, request.MappingItemId)
        select GetCorrelatedChildDimensions(design, dataItem);

    /// <summary>
    /// Only data items that carry a correlation id are returned as groupings; the sequence is built
    /// lazily, so a child without a mapped column throws while the caller enumerates it, not here.
    /// </summary>
    public Result<IEnumerable<GroupingResponse>> GetGroupings(DatabaseId databaseId, Guid parentDimensionGlobalId) =>
        from design in GetDesign(databaseId)
        from designFacade in Result.Success(GetDesignFacade(design))
        from parentDimension in GetParentDimension(parentDimensionGlobalId, designFacade)
        select GetChildDimensions(parentDimension);

    /// <summary>
    /// Reads the design straight from the repository, which is the same call GetDesign makes.
    /// </summary>
    public Result DeleteGrouping(DatabaseId databaseId, Guid parentDimensionGlobalId, Guid correlationId) =>
        from design in _designRepository.GetLatestDesign(databaseId)
            .Bind(design => DeleteMappedChildDimensions(design, parentDimensionGlobalId, correlationId))
            .Bind(design => SaveDesign(databaseId, design, MasterConstants.Designer.ChangeLog.ChangeLogChildDimensionsUnmappedAndDeletedByInternalApi)) 
        select design;

    /// <summary>
    /// Fails with a message when the parent has no data item for the correlation id.
    /// SingleOrDefault and Single throw if two data items share that id. Removal errors from the
    /// children are joined with newlines, and on success the unchanged design reference is
    /// returned.
    /// </summary>
    private Result<Models.Project.Project> DeleteMappedChildDimensions(Models.Project.Project design, Guid parentDimensionGlobalId, Guid correlationId)
    {
        var designFacade = GetDesignFacade(design);
        var result =
            from parentDimension in GetParentDimension(parentDimensionGlobalId, designFacade)
            from _ in parentDimension.DataItems.SingleOrDefault(di => di.CorrelationId == correlationId) is not null
                ? Result.Success(parentDimension)
                : Result.Failure<ParentDimension>($"Data item with correlation ID '{correlationId}' does not exist on parent dimension '{parentDimension.Name}'.")
            from removedParentDataItems in parentDimension
                .RemoveDataItem(parentDimension.DataItems.Single(di => di.CorrelationId == correlationId).Id)
            from childDimensionsToRemove in Result.Success(parentDimension.ChildDimensions.Where(childDimension => childDimension.CorrelationId == correlationId))
            from removedChildDimensions in childDimensionsToRemove
                .Select(childDimension => parentDimension.RemoveChild(childDimension.Id))
                .Combine(Environment.NewLine)
            select parentDimension;

        return result.IsSuccess ? design : Result.Failure<Models.Project.Project>(result.Error);
    }

    /// <summary>
    /// Order matters: the data-pool item is added to the parent with the correlation id, its link
    /// field is mapped to CodeColumnName, the requested children are added by name, and then each
    /// child is mapped to its column. The first GetItem call checks that the item exists, so the
    /// later .Value does not run on a missing item.
    /// </summary>
    private Result<Models.Project.Project> MapChildDimensions(Models.Project.Project design, Guid parentDimensionGlobalId,
        GroupingRequest request, Guid correlationId)
    {
        var designFacade = GetDesignFacade(design);
        var result = from dataPoolItem in GetItem(request.MappingItemId)
            from parentDimension in GetParentDimension(parentDimensionGlobalId, designFacade)
            from _ in AddDataItem(parentDimension, designFacade, GetItem(request.MappingItemId).Value, correlationId)
            from mappedParentDimension in MapParentDimension(parentDimension.GetDataItem(request.MappingItemId).Value,
                designFacade, request.CodeColumnName, parentDimension)
            from newChildDimensions in AddChildDimensions(request.ChildDimensions, parentDimension)
            from mappedChildDimensions in MapChildDimensions(newChildDimensions, designFacade, parentDimensionGlobalId, request)
            select design;

        return result.IsSuccess
            ? Result.Success(design)
            : Result.Failure<Models.Project.Project>(result.Error);
    }

    /// <summary>
    /// Data items without a correlation id are skipped, since GetCorrelatedChildDimensions reads
    /// CorrelationId.Value.
    /// </summary>
    private IEnumerable<GroupingResponse> GetChildDimensions(ParentDimension parentDimension)
    {
        var dataItems =
            parentDimension.DataItems.Where(dataItem => dataItem.CorrelationId.HasValue);


        foreach (var dataItem in dataItems)
        {
            yield return GetCorrelatedChildDimensions(parentDimension, dataItem);
        }
    }

    /// <summary>
    /// Children are matched to the data item by equal correlation id. The column comes from the
    /// data item's mapping for each child, and GetValueOrThrow throws if a matched child has no
    /// mapping.
    /// </summary>
    private GroupingResponse GetCorrelatedChildDimensions(ParentDimension parentDimension, DataItemWrapper parentDataItem)
    {
        
        var correlatedChildDimensions = parentDimension
            .ChildDimensions
            .Where(childDimension => childDimension.CorrelationId == parentDataItem.CorrelationId);
                
        return new GroupingResponse(
            parentDataItem.CorrelationId!.Value,
            correlatedChildDimensions
                .Select(childDimension => new MappedChildDimensionResponse(
                    childDimension.Id,
                    childDimension.GlobalId, 
                    childDimension.Name, 
                    parentDataItem.GetMappedColumnName(childDimension).GetValueOrThrow())));
    }

    /// <summary>
    /// Looks up by data-pool item id, not by correlation id, and turns a missing item into a
    /// failure naming the parent.
    /// </summary>
    private Result<DataItemWrapper> GetDataItem(ParentDimension parentDimension, int dataItemId)
    {
        var result = parentDimension.GetDataItem(dataItemId);
        return result.HasValue
            ? Result.Success(result.Value)
            : Result.Failure<DataItemWrapper>($"Data item with ID '{dataItemId}' does not exist on parent dimension '{parentDimension.Name}'.");
    }

    /// <summary>
    /// The correlation id is set through Tap, so it is only written when the facade actually added
    /// the data item.
    /// </summary>
    private Result<ParentDimension> AddDataItem(ParentDimension parentDimension, IDesignFacade designFacade,
        DataPoolItem dataPoolItem, Guid correlationId) =>
        from dataItem in designFacade.AddDataItem(parentDimension, dataPoolItem)
            .Tap(dataItem => dataItem.CorrelationId = correlationId)
        select parentDimension;

    /// <summary>
    /// Maps the data item to the given column as the parent's link field and passes the parent on
    /// so the chain can continue.
    /// </summary>
    private Result<ParentDimension> MapParentDimension(DataItemWrapper dataItem, IDesignFacade designFacade,
        SqlColumnName columnName, ParentDimension parentDimension) =>
        from mapping in designFacade.MapLinkField(dataItem, columnName, parentDimension)
        select parentDimension;

    private Result<DataItemWrapper> MapChildDimension(DataItemWrapper dataItem,
        IDesignFacade designFacade, SqlColumnName columnName, ChildDimension childDimension) =>
        from mapping in designFacade.Map(dataItem, columnName, childDimension)
        select dataItem;

    /// <summary>
    /// Children are added in request order; Combine enumerates every AddChild call and fails if any
    /// one of them fails.
    /// </summary>
    private Result<IEnumerable<ChildDimension>> AddChildDimensions(IEnumerable<ChildDimensionRequest> requestDimensions,
        ParentDimension parentDimension) =>
        from childDimensions in requestDimensions
            .Select(childDimension => parentDimension.AddChild(childDimension.Name))
            .Combine()
        select childDimensions;
    /// <summary>
    /// Each child's column is found by matching its name against the request with Single, so two
    /// request entries with the same name, or none, throw. After a child maps, it copies the data
    /// item's correlation id, which is how GetCorrelatedChildDimensions later finds it.
    /// </summary>
    private Result MapChildDimensions(IEnumerable<ChildDimension> childDimensions, IDesignFacade designFacade, Guid parentDimensionGlobalId, GroupingRequest request) =>
        from parentDimension in GetParentDimension(parentDimensionGlobalId, designFacade)
        from dataItem in GetDataItem(parentDimension, request.MappingItemId)
        from _ in childDimensions.Select(childDimension =>
            MapChildDimension(dataItem, designFacade, request.ChildDimensions.Single(child => child.Name == childDimension.Name).ColumnName, childDimension)
                .Tap(a => childDimension.CorrelationId = a.CorrelationId))
            .Combine(Environment.NewLine)
        select dataItem;

    /// <summary>
    /// A missing data-pool item becomes a failure whose error text is built from a Message with the
    /// key MappingItemId and NOT_FOUND.
    /// </summary>
    private Result<DataPoolItem> GetItem(int mappingItemId)
    {
        var result = _dataPool.LookUp(mappingItemId);
        return result.HasValue
            ? Result.Success(result.GetValueOrThrow())
            : Result.Failure<DataPoolItem>(new Message("MappingItemId", "NOT_FOUND").ToString());
    }

    /// <summary>
    /// A parent dimension is found only by global id; a miss yields a NOT_FOUND message keyed by
    /// the parameter name.
    /// </summary>
    private Result<ParentDimension> GetParentDimension(Guid parentDimensionGlobalId, IDesignFacade designFacade)
    {
        var result = designFacade
                         .ParentDimensions
                         .GetByGlobalId(parentDimensionGlobalId);

        return result.HasValue
            ? Result.Success(result.GetValueOrThrow())
            : Result.Failure<ParentDimension>(new Message(nameof(parentDimensionGlobalId), "NOT_FOUND").ToString());

    }

    /// <summary>
    /// Passes the design through once the repository save succeeds, so later Bind steps keep
    /// working on it.
    /// </summary>
    private Result<Models.Project.Project> SaveDesign(DatabaseId databaseId, Models.Project.Project design,
        string changeReason) =>
        from _ in _designRepository.SaveDesign(databaseId, design, changeReason)
        select design;

    private Result<Models.Project.Project> GetDesign(DatabaseId databaseId) => _designRepository.GetLatestDesign(databaseId);

    /// <summary>
    /// Each call builds a new facade over the given project and the shared connection cache.
    /// </summary>
    private IDesignFacade GetDesignFacade(Models.Project.Project project) => new DesignFacade(project, _connectionCache);
}

/// <summary>
/// Enumeration is re-run against the project each time and yields measures sorted by Position, each
/// in a fresh wrapper.
/// </summary>
public class MeasureCollection : IEnumerable<MeasureWrapper>
{
    internal MeasureCollection(Master.Models.Project.Project project) => Project = project;

    private Master.Models.Project.Project Project { get; }

    public IEnumerator<MeasureWrapper> GetEnumerator() => Project
        .Measures
        .OrderBy(measure => measure.Position)
        .Select(FromDto).GetEnumerator();
        
    private MeasureWrapper FromDto(Master.Models.Project.Measure measure) => new(measure);

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Returns None when no measure has the given global id.
    /// </summary>
    public Maybe<MeasureWrapper> GetByGlobalId(Guid globalId) =>
        this.SingleOrNone(measure => measure.GlobalId == globalId);
}

public class MeasureWrapper
{
    internal MeasureWrapper(Master.Models.Project.Measure measure) => Measure = measure;

    private Master.Models.Project.Measure Measure { get; }

    /// <summary>
    /// The getter converts Title to MeasureName with an explicit cast, and the setter writes the
    /// wrapped string back.
    /// </summary>
    public MeasureName Name 
    { 
        get => (MeasureName)Measure.Title;
        set => Measure.Title = value.Value;
    }
        
    /// <summary>
    /// A measure that is not scalar reports no calculation. Setting None stores an empty string,
    /// and the setter leaves IsScalar unchanged.
    /// </summary>
    public Maybe<MeasureCalculation> Calculation 
    { 
        get => !Measure.IsScalar ? Maybe.None : (MeasureCalculation)Measure.Calculation;
        set => Measure.Calculation = value.HasValue ? value.Value.Value : string.Empty;
    }
        
    public int Position
    {
        get => Measure.Position;
        set => Measure.Position = value;
    }

    public bool IsCalculated => Measure.IsScalar;

    /// <summary>
    /// Throws if the underlying GlobalID is null.
    /// </summary>
    public Guid GlobalId => Measure.GlobalID!.Value;
}

/// <summary>
/// Hands out integer ids from one counter shared by dimensions, dimension properties, streams,
/// measures, project properties and date fields.
/// </summary>
class NextIdGenerator
{
    int _currentMax;

    public NextIdGenerator(Master.Models.Project.Project project)
    {
        // Each kind contributes its highest id, or 0 when it has none. For example, dimension ids
        // up to 4, a measure with id 9 and a stream with id 2 give 9, so the first GetNext returns
        // 10; an empty project starts at 1.
        _currentMax = new []
        {
            project.Dimensions.OrderBy(d => d.ID).LastOrDefault()?.ID ?? 0,
            project.Dimensions.SelectMany(d => d.Properties).OrderBy(p => p.ID).LastOrDefault()?.ID ?? 0,
            project.Streams.OrderBy(s => s.ID).LastOrDefault()?.ID ?? 0,
            project.Measures.OrderBy(m => m.ID).LastOrDefault()?.ID ?? 0,
            project.Properties.OrderBy(p => p.ID).LastOrDefault()?.ID ?? 0,
            project.DateFields.OrderBy(df => df.id).LastOrDefault()?.id ?? 0,
        }.Max();
    }

    /// <summary>
    /// The counter is pre-incremented, so every call returns a value one higher than the last.
    /// </summary>
    public int GetNext() => ++_currentMax;
}
