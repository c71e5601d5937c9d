namespace Shared.CQS
{
    /// <summary>
    /// A command about one model, naming it (type name and ID as text) for reports and logs.
    /// </summary>
    public interface IModelCommand<TModel> : ICommand
    {
        TModel Model { get; }
        string ModelID { get; }
        string ModelName { get; }
    }
}
