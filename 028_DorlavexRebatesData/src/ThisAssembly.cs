#pragma warning disable
using System;

/// <summary>
/// Provides programmatic access to the assembly information.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.6.133.12845")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
static class ThisAssembly
{
    /// <summary>Gets the version number for the current build.</summary>
    internal const string AssemblyVersion = "12.6.0.0";

    /// <summary>Gets the date of the git commit for this build, in UTC.</summary>
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(638464967340000000L, global::System.DateTimeKind.Utc); // from git.

    /// <summary>Gets the git commit ID for this build.</summary>
    internal const string GitCommitId = "290c3c12c12570735c127144033cd36d8168e34e";

    /// <summary>Gets the informational version of this assembly.</summary>
    internal const string AssemblyInformationalVersion = "12.6.15+290c3c12c1";

    /// <summary>Gets the four-part version number for this assembly, as recorded in the assembly metadata.</summary>
    internal const string AssemblyFileVersion = "12.6.15.10508";

    /// <summary>Gets the name of this assembly, as recorded in the assembly metadata.</summary>
    internal const string AssemblyName = "Dorlavex.Rebates.Data";

    /// <summary>Gets the title for this project, as recorded in the assembly metadata.</summary>
    internal const string AssemblyTitle = "Dorlavex.Rebates.Data";

    /// <summary>Gets a value indicating whether the build is from a public build task.</summary>
    internal const bool IsPublicRelease = true;

    /// <summary>Gets a value indicating whether this build comes from a non-RTM build.</summary>
    internal const bool IsPrerelease = false;

    /// <summary>Gets the name of the root namespace of this assembly.</summary>
    internal const string RootNamespace = "Dorlavex.Rebates.Data";

    /// <summary>Gets the build configuration for this build.</summary>
    internal const string AssemblyConfiguration =
#if DEBUG
        "Debug";
#elif RELEASE
        "Release";
#else
        "Unknown";
#endif
}
#pragma warning restore
