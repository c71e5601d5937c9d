/*
 * Flattens a project into HistoryItemModel entries of ID, title and a type tag. The top-level
 * streams, dimensions, measures and properties come first in that order, then each dimension's
 * properties with ParentID set. DatabaseHistoryPopulator compares this list against the stored
 * history.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Stream = Dorlavex.Master.Models.Project.Stream;

namespace Dorlavex.Master.Helpers;

internal static class HistoryItemGenerator
{
    public static HistoryItemModel FromStream(Stream stream)
    {
        // ParentID is not set here, both for the list built by Generate and for single streams
        // added through DatabaseHistoryPopulator.AddStream.
        return new HistoryItemModel { ID = stream.ID, Value = stream.Title, Type = "Stream" };
    }

    public static List<HistoryItemModel> Generate(Project project)
    {
        var designerItems = new List<HistoryItemModel>();
        designerItems.AddRange(project.Streams.Select(FromStream));
        designerItems.AddRange(project.Dimensions.Select(x => new HistoryItemModel
        {
            ID = x.ID, Value = x.Title, Type = "Dimension"
        }));
        designerItems.AddRange(project.Measures.Select(x => new HistoryItemModel
        {
            ID = x.ID, Value = x.Title, Type = "Measure"
        }));
        designerItems.AddRange(project.Properties.Select(x => new HistoryItemModel
        {
            ID = x.ID, Value = x.Title, Type = "Property"
        }));

        // Dimension properties carry their dimension's ID as ParentID, so the same property ID
        // under two dimensions stays a separate history item.
        foreach (var dimension in project.Dimensions)
            designerItems.AddRange(dimension.Properties.Select(x => new HistoryItemModel
            {
                ID = x.ID, ParentID = dimension.ID, Value = x.Title, Type = "DimensionProperty"
            }));

        return designerItems;
    }
}
