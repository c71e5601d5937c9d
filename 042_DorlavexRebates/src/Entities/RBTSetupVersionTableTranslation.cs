namespace Dorlavex.Rebates.Entities
{
    /// <summary>
    /// Held on RBTSetup for the version table translation of a setup; not mapped to a table.
    /// </summary>
    internal class RBTSetupVersionTableTranslation
    {
    }
}
