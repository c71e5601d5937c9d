/*
 * Attribute holding an optional alternate key property name, which is null when none is given.
 */
using System;

namespace Dorlavex.Models.Validators
{
    public class ValidationKeyAttribute : Attribute
    {
        public string AlternateKeyProperty { get; private set; }
        public ValidationKeyAttribute(string alternateKeyProperty = null)
        {
            AlternateKeyProperty = alternateKeyProperty;
        }
    }

}
