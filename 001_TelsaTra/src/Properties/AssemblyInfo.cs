using System.Runtime.CompilerServices;

// The installer actions are internal; the tests run them on temporary folders.
[assembly: InternalsVisibleTo("Dorlavex.Tests")]
