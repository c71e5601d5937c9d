using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Dorlavex.Tests")]
