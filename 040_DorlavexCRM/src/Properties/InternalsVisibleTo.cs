using System.Runtime.CompilerServices;

// The tests reach the CRM's internal rules (custom field values, the entity mapping) directly.
[assembly: InternalsVisibleTo("Dorlavex.Tests")]
