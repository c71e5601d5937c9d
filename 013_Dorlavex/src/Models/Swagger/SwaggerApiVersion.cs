/*
 * A flags enum, so Internal | Public (value 3) marks both audiences.
 */
using System;

namespace Dorlavex.Models.Swagger
{
    [Flags]
    public enum SwaggerApiVersion
    {
        Internal = 0x1,
        Public = 0x2,
    }
}
