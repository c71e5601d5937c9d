using System;

namespace Dorlavex.Sync.Server.ItemData
{
  public class SyncItemForDataQuery
  {
    /// <summary>
    /// The underlying object is required. A null lens means the object itself is queried.
    /// </summary>
    internal SyncItemForDataQuery(int id, ISyncItemDbObject associatedDbObject, SyncItemDataLens dataLens = null)
    {
      ID = id;
      UnderlyingDbObject = associatedDbObject ?? throw new ArgumentNullException(nameof(associatedDbObject));
      DataLens = dataLens;
    }

    public int ID { get; }
    
    public ISyncItemDbObject UnderlyingDbObject { get; }

    /// <summary>
    /// The budget lens to use, if any.
    /// </summary>
    public SyncItemDataLens DataLens { get; }

    /// <summary>
    /// The data source to query. The <see cref="DataLens"/> if not null, otherwise the <see cref="UnderlyingDbObject"/>.
    /// </summary>
    public ISyncItemDataSource DataSource => DataLens == null ? (ISyncItemDataSource)UnderlyingDbObject : DataLens;

    /// <summary>
    /// Returns a new instance and leaves this one unchanged.
    /// </summary>
    internal SyncItemForDataQuery WithDataLens(SyncItemDataLens dataLens)
    {
      return new SyncItemForDataQuery(ID, UnderlyingDbObject, dataLens);
    }
  }
}
