namespace Dorlavex.Sync.DataLoad
{
    /// <summary>
    /// One named step of a load.
    /// </summary>
    public interface IStep
    {
        string Identifier { get; }

        void Execute();
    }
}
