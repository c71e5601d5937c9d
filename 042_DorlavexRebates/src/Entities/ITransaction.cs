namespace Dorlavex.Rebates.Entities
{
    /// <summary>
    /// A posted or unposted transaction row, as far as its bracket label needs.
    /// </summary>
    public interface ITransaction
    {
        bool Retrospective { get; set; }
        bool ProRata { get; set; }
    }
}
