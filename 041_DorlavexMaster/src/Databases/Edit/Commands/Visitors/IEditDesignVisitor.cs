namespace Dorlavex.Master.Databases.Edit.Commands.Visitors
{
    /// <summary>
    /// Visits edit commands with an <see cref="EditDesignVisitorContext"/>.
    /// </summary>
    public interface IEditDesignVisitor : IEditCommandVisitor<EditDesignVisitorContext>
    {
    }
}
