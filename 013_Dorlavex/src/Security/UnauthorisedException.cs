/*
 * An Exception subclass that adds no members of its own.
 */
using System;

namespace Dorlavex.Security
{
  public class UnauthorisedException : Exception { }
}
