/*
 * Wraps the comment changes; each item's Id selects the stored comment and its Body gives the new
 * text.
 */
using System.Collections.Generic;
using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.Domain.CommandHandlers;

public class UpdateCommentsCommand
{
    public UpdateCommentsCommand(IList<Comment> updates)
    {
        Updates = updates;
    }

    public IList<Comment> Updates { get; }
}
