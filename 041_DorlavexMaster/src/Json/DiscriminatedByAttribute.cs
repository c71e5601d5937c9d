/*
 * Names the JSON member that carries a union's subtype discriminator.
 */
using System;

namespace Dorlavex.Master.Json;

public class DiscriminatedByAttribute : Attribute
{
    public DiscriminatedByAttribute(string member)
    {
        Member = member;
    }

    public string Member { get; }
}
