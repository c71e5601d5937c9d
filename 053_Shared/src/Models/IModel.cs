namespace Shared.Models
{
    /// <summary>
    /// Marks a class as a model: the shape passed between handlers, services and the API.
    /// </summary>
    public interface IModel
    {
    }
}
