/*
 * Two positional records, each wrapping a single value; records compare by value, not reference.
 */
using Dorlavex.Master.Databases.Edit.LiveModels;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit.Commands.Visitors;

public record EditCubeVisitorContext(ILiveDatabase LiveDatabase);

public record EditDesignVisitorContext(Project Design);
