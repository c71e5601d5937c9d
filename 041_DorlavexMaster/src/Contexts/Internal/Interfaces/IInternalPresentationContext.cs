namespace Dorlavex.Master.Contexts.Internal.Interfaces;

/// <summary>
/// Presentations, plus moving their ownership from one user to another.
/// </summary>
internal interface IInternalPresentationContext : IPresentationContext, IUserTransferrable
{
}
