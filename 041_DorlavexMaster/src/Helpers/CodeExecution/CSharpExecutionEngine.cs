/*
 * ExecuteCode drives a run. Wrap turns the code into a Script class, Compile builds it in memory
 * against the assemblies GetReferences collects, and then a Script is created with an API from the
 * factory and its Run method is invoked. The output handler comes from the base Run, which sets
 * _outputHandlers before ExecuteCode, and the API shares it. Exceptions from the script come out
 * unwrapped, so the job logic sees them as thrown by the code itself.
 */
using Dorlavex.SharedModels.CustomActions;
using Microsoft.CSharp;
using Shared.Sql.Connection;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	/// <summary>
	/// Compiles the C# code of a package at run time and runs it. The code is the body of a script:
	/// its leading using directives stay using directives, the rest runs as one method whose class
	/// exposes the members of the custom actions API (Output, OutputLine, Parameter, Sync, Query, SFTP,
	/// SMTP, Database, Utilities, the connections, TempFilesLocation, CancellationToken) and the API
	/// itself as API. Compiler errors and line numbers refer to the lines of the code as written.
	/// </summary>
	internal class CSharpExecutionEngine<T> : AbstractCodeExecutionEngine<T> where T : ICSharpCodePackage
	{
		/// <summary>
		/// These three names must match between what Wrap writes and what ExecuteCode looks up by
		/// reflection.
		/// </summary>
		private const string ScriptNamespace = "Dorlavex.CustomActionScript";
		private const string ScriptClassName = "Script";
		private const string ScriptMethodName = "Run";

		/// <summary>
		/// Written before the code's own usings; repeating one of them, say using System;, only
		/// draws a warning, and Compile ignores warnings.
		/// </summary>
		private static readonly string[] DefaultUsings =
		{
			"System", "System.Collections.Generic", "System.Data", "System.Data.SqlClient", "System.Globalization",
			"System.IO", "System.Linq", "System.Text", "System.Threading", "Dorlavex.SharedModels.CustomActions",
		};

		/// <summary>
		/// Matches a whole line holding one using directive, static or alias, e.g. using IO =
		/// System.IO;. A using statement such as using (var s = ...) fails the match because of its
		/// parentheses, so it stays in the body.
		/// </summary>
		private static readonly Regex UsingDirective = new Regex(@"^\s*using\s+(static\s+)?[\w\.\s=]+;\s*$", RegexOptions.Compiled);

		public CSharpExecutionEngine(
			IBoundSqlConnectionFactory sqlConnectionFactory,
			Action preExecutionAction,
			ICustomActionApiFactory customActionApiFactory,
			bool enableDebugInfo)
			: base(sqlConnectionFactory, preExecutionAction)
		{
			CustomActionApiFactory = customActionApiFactory;
			EnableDebugInfo = enableDebugInfo;
		}

		private ICustomActionApiFactory CustomActionApiFactory { get; }
		private bool EnableDebugInfo { get; }

		protected override void ExecuteCode(T runnable, CancellationToken cancellationToken)
		{
			// Checked before compiling, the slowest step, so a run canceled early does no work.
			cancellationToken.ThrowIfCancellationRequested();

			// Null code is treated as empty, which compiles to a Run that does nothing.
			var assembly = Compile(runnable.CodeText ?? string.Empty);
			var api = CustomActionApiFactory.CreateFor(runnable, cancellationToken, _outputHandlers);
			// Passing true makes a missing type throw; the constructor Wrap writes takes the API
			// as its only argument.
			var script = Activator.CreateInstance(assembly.GetType($"{ScriptNamespace}.{ScriptClassName}", true), api);

			try
			{
				// Reflection wraps anything the script throws in TargetInvocationException.
				script.GetType().GetMethod(ScriptMethodName).Invoke(script, null);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				// With debug info on, the full exception text, stack trace included, goes to the
				// output first.
				if (EnableDebugInfo)
				{
					_outputHandlers?.Invoke(ex.InnerException.ToString());
				}

				// Rethrows the script's own exception with its stack, so an
				// OperationCanceledException from the script reaches RunAsJob as a cancellation,
				// not a failure.
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}

			// Checked again after the run, so code that ignored the token still ends as canceled.
			cancellationToken.ThrowIfCancellationRequested();
		}

		private Assembly Compile(string code)
		{
			var parameters = new CompilerParameters
			{
				GenerateInMemory = true,
				GenerateExecutable = false,
				IncludeDebugInformation = EnableDebugInfo,
			};
			parameters.ReferencedAssemblies.AddRange(GetReferences());

			using (var provider = new CSharpCodeProvider())
			{
				var results = provider.CompileAssemblyFromSource(parameters, Wrap(code));
				// Warnings never stop a run; only errors do.
				var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
				if (errors.Any())
				{
					// Each error reads like (4,9): CS0103: followed by its text, with the line
					// counted in the code as written because of the #line directives from Wrap.
					throw new InvalidOperationException("The custom action code does not compile:" + Environment.NewLine +
						string.Join(Environment.NewLine, errors.Select(e => $"({e.Line},{e.Column}): {e.ErrorNumber}: {e.ErrorText}")));
				}

				return results.CompiledAssembly;
			}
		}

		/// <summary>
		/// Every assembly loaded from a file is a reference, one per name, so the code can use what the
		/// application uses.
		/// </summary>
		private static string[] GetReferences()
		{
			// Keyed by simple name, case-insensitively, and the first assembly with a name wins;
			// the fixed list comes first, so those base assemblies beat any same-named ones in the
			// domain.
			var references = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var assembly in new[] { typeof(object).Assembly, typeof(Uri).Assembly, typeof(Enumerable).Assembly, typeof(System.Data.DataTable).Assembly, typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly, typeof(ICustomActionsAPI).Assembly }
				.Concat(AppDomain.CurrentDomain.GetAssemblies()))
			{
				// Dynamic assemblies have no file to reference.
				if (assembly.IsDynamic)
				{
					continue;
				}

				string location;
				try
				{
					// Location can throw for some assemblies and is empty for ones loaded from
					// bytes; both cases are skipped.
					location = assembly.Location;
				}
				catch (NotSupportedException)
				{
					continue;
				}

				var name = assembly.GetName().Name;
				if (!string.IsNullOrEmpty(location) && !references.ContainsKey(name))
				{
					references.Add(name, location);
				}
			}

			// The assemblies the API's interfaces name (SSH.NET for SFTP, the sync models) are needed
			// even when nothing has loaded them yet.
			foreach (var referencedName in typeof(ICustomActionsAPI).Assembly.GetReferencedAssemblies())
			{
				if (references.ContainsKey(referencedName.Name))
				{
					continue;
				}

				try
				{
					// Loads into the current domain, so the assembly stays loaded after the run.
					var referenced = Assembly.Load(referencedName);
					if (!referenced.IsDynamic && !string.IsNullOrEmpty(referenced.Location))
					{
						references.Add(referencedName.Name, referenced.Location);
					}
				}
				catch (Exception)
				{
					// An assembly that can't be loaded here can't be used by the code either.
				}
			}

			return references.Values.ToArray();
		}

		private static string Wrap(string code)
		{
			// Line endings are normalised first so the split lines match the numbering the author
			// sees.
			var lines = code.Replace("\r\n", "\n").Split('\n');
			var usings = new List<string>();
			var firstBodyLine = 0;
			// Consumes the leading run of using lines and blank lines; the first other line, at
			// index firstBodyLine, starts the body.
			while (firstBodyLine < lines.Length && (UsingDirective.IsMatch(lines[firstBodyLine]) || string.IsNullOrWhiteSpace(lines[firstBodyLine])))
			{
				if (!string.IsNullOrWhiteSpace(lines[firstBodyLine]))
				{
					usings.Add($"#line {firstBodyLine + 1}\n{lines[firstBodyLine].Trim()}");
				}
				firstBodyLine++;
			}

			var source = new StringBuilder();
			foreach (var defaultUsing in DefaultUsings)
			{
				source.AppendLine($"using {defaultUsing};");
			}
			foreach (var usingLine in usings)
			{
				source.AppendLine(usingLine);
			}

			// Hides the generated class from error positions and the debugger until the body
			// starts.
			source.AppendLine("#line hidden");
			source.AppendLine($"namespace {ScriptNamespace} {{");
			source.AppendLine($"public class {ScriptClassName} {{");
			source.AppendLine("private readonly ICustomActionsAPI _api;");
			// The only constructor, which ExecuteCode calls through Activator with the API.
			source.AppendLine($"public {ScriptClassName}(ICustomActionsAPI api) {{ _api = api; }}");
			source.AppendLine("public ICustomActionsAPI API { get { return _api; } }");
			source.AppendLine("public CancellationToken CancellationToken { get { return API.CancellationToken; } }");
			source.AppendLine("public SqlConnection CrmConnection { get { return API.CrmConnection; } }");
			source.AppendLine("public IDatabaseAPI Database { get { return API.Database; } }");
			source.AppendLine("public SqlConnection MasterConnection { get { return API.MasterConnection; } }");
			source.AppendLine("public IParametersAPI Parameter { get { return API.Parameter; } }");
			source.AppendLine("public dynamic Parameters { get { return API.Parameters; } }");
			source.AppendLine("public IQueryAPI Query { get { return API.Query; } }");
			source.AppendLine("public SqlConnection RebatesConnection { get { return API.RebatesConnection; } }");
			source.AppendLine("public ISftpAPI SFTP { get { return API.SFTP; } }");
			source.AppendLine("public ISmtpAPI SMTP { get { return API.SMTP; } }");
			source.AppendLine("public ISyncAPI Sync { get { return API.Sync; } }");
			source.AppendLine("public SqlConnection SyncConnection { get { return API.SyncConnection; } }");
			source.AppendLine("public string TempFilesLocation { get { return API.TempFilesLocation; } }");
			source.AppendLine("public IUtilities Utilities { get { return API.Utilities; } }");
			source.AppendLine("public void Output(object value) { API.Output(value); }");
			source.AppendLine("public void OutputLine(object value) { API.OutputLine(value); }");
			source.AppendLine($"public void {ScriptMethodName}() {{");
			source.AppendLine($"#line {firstBodyLine + 1}");
			source.AppendLine(string.Join("\n", lines.Skip(firstBodyLine)));
			// Hidden again so the closing braces are not counted as lines of the code.
			source.AppendLine("#line hidden");
			source.AppendLine("}");
			source.AppendLine("}");
			source.AppendLine("}");
			return source.ToString();
		}
	}
}
