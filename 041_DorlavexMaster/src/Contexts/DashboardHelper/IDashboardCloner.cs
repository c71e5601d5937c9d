/*
 * Copies one Dashboard entity onto a second, caller-supplied instance instead of returning a new
 * one.
 */
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts.DashboardHelper
{
    interface IDashboardCloner // needs internal access
    {
        void CloneTo(Dashboard originalDashboard, Dashboard clonedDashboard);
    }
}
