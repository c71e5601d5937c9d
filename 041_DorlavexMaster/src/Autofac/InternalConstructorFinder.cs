using System;
using System.Reflection;
using Autofac.Core.Activators.Reflection;

namespace Dorlavex.Autofac
{
    /// <summary>
    /// Lets Autofac build types whose constructors are internal: it offers every instance
    /// constructor, public or not, where Autofac's default finder offers only public ones.
    /// </summary>
    public sealed class InternalConstructorFinder : IConstructorFinder
    {
        public static InternalConstructorFinder Instance { get; } = new InternalConstructorFinder();

        private InternalConstructorFinder()
        {
        }

        public ConstructorInfo[] FindConstructors(Type targetType)
        {
            return targetType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }
}
