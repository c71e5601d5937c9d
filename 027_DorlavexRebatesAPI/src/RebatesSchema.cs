/*
 * Builds the GraphQL schema, taking root query and mutation types from the service provider, which
 * throws if either is missing.
 */
using System;

using Microsoft.Extensions.DependencyInjection;

using GraphQL.Types;

namespace Dorlavex.Rebates.API
{
  public class RebatesSchema : Schema
  {
    public RebatesSchema(IServiceProvider serviceProvider)
      : base(serviceProvider)
    {
      Query = serviceProvider.GetRequiredService<RebatesQueries>();
      Mutation = serviceProvider.GetRequiredService<RebatesMutations>();
    }
  }
}
