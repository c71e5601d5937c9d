/*
 * Takes a budget sequence and a database ID and returns the filtered budget sequence.
 */
using System.Collections.Generic;
using Dorlavex.Master.BFP.Models;

namespace Dorlavex.Master.BFP.Authorisation
{
    internal interface IStreamsFilter
    {
        IEnumerable<Budget> Filter(IEnumerable<Budget> budgets, int databaseID);
    }
}
