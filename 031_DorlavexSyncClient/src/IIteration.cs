/*
 * An iteration with a name, enabled and selected flags, a sequence position, a Guid id and a
 * get-only ParametersString.
 */
using System;
using Dorlavex.Sync.Client.ParametersProvider;

namespace Dorlavex.Sync.Client
{
    public interface IIteration : IWithParameters
    {
        string Name { get; set; }
        bool IsEnabled { get; set; }
        int Sequence { get; set; }
        Guid Id { get; set; }
        string ParametersString { get; }
        bool IsSelected { get; set; }
    }
}
