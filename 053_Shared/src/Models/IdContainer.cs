namespace Shared.Models
{
    /// <summary>
    /// Carries a bare ID where an <see cref="IIdentifiable"/> is wanted.
    /// </summary>
    public class IdContainer : IIdentifiable
    {
        public int ID { get; set; }
    }
}
