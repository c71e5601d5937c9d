namespace Dorlavex.Master.Databases.Edit.Commands.Visitors
{
    /// <summary>
    /// Visits edit commands with an <see cref="EditCubeVisitorContext"/>.
    /// </summary>
    public interface IEditCubeVisitor : IEditCommandVisitor<EditCubeVisitorContext>
    {
    }
}
