/*
 * Supplies one shared AutoMapper instance, built the first time Instance is read, from a
 * configuration that uses MappingProfile. Lazy makes that first build thread-safe, so every later
 * caller gets the same mapper.
 */
using AutoMapper;
using System;

namespace Dorlavex.FS.Mapping
{
    public static class Mapper
    {
        private static readonly Lazy<IMapper> s_lazyInstance = new Lazy<IMapper>(CreateMapper);

        public static IMapper Instance => s_lazyInstance.Value;

        private static IMapper CreateMapper()
        {
            return new MapperConfiguration(cfg =>
            {
                // Properties with internal getters are mapped as well as public ones.
                cfg.ShouldMapProperty = p => p.GetMethod.IsPublic || p.GetMethod.IsAssembly;
                cfg.AddProfile<MappingProfile>();
            }).CreateMapper();
        }

    }
}
