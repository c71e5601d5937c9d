using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Provides constants with metadata about this assembly.
/// </summary>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
  /// <summary>
  /// The Build configuration that built this assembly.
  /// </summary>
  /// <remarks>Typical values may include <c>Release</c> and <c>Debug</c>.</remarks>
  internal const string AssemblyConfiguration = "Release";

  /// <summary>
  /// The version of this assembly to display in Win32 explorer and on the <c>AssemblyFileVersionAttribute</c>.
  /// </summary>
  /// <remarks>
  /// In addition to normal .NET version requirements, this supports up to four non-negative integers separated by dots.
  /// Each integer must not exceed 65534.
  /// Leading zeros are allowed, but are ignored for value comparison purposes.
  /// </remarks>
  internal const string AssemblyFileVersion = "12.6.15.10508";

  /// <summary>
  /// The version expressed in semantic version format.
  /// May include a prerelease tag and build metadata.
  /// </summary>
  internal const string AssemblyInformationalVersion = "12.6.15+290c3c12c1";

  /// <summary>
  /// The name of this assembly.
  /// </summary>
  /// <remarks>
  /// This differs from the <see cref="System.Reflection.AssemblyName"/> in that this value
  /// cannot be tampered with by changing <c>AssemblyInfo.cs</c>.
  /// Also, this never includes any strong-naming aspect that may be represented
  /// by <see cref="System.Reflection.AssemblyName.FullName"/>.
  /// </remarks>
  internal const string AssemblyName = "Dorlavex.Rebates.Domain";

  /// <summary>
  /// The friendly name for this assembly.
  /// </summary>
  internal const string AssemblyTitle = "Dorlavex.Rebates.Domain";

  /// <summary>
  /// The version of this assembly to use when performing .NET strong name binding,
  /// and embedded in the CLI assembly header.
  /// </summary>
  internal const string AssemblyVersion = "12.6.0.0";

  /// <summary>
  /// The Git commit ID (if available).
  /// </summary>
  internal const string GitCommitId = "290c3c12c12570735c127144033cd36d8168e34e";

  /// <summary>
  /// The date of the commit (if available).
  /// </summary>
  internal static readonly DateTime GitCommitDate = new DateTime(638464967340000000, DateTimeKind.Utc);

  internal const bool IsPublicRelease = true;

  /// <summary>
  /// A value indicating whether this assembly is a prerelease.
  /// </summary>
  internal const bool IsPrerelease = false;

  /// <summary>
  /// Gets the root namespace for this project.
  /// </summary>
  internal const string RootNamespace = "Dorlavex.Rebates.Domain";
}
