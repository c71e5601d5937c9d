using System;

namespace Dorlavex.Sync.Server.ItemData
{
  public class DerivedColumn : Column
  {
    /// <summary>
    /// The title doubles as the name, so OutputIdentifierRaw is always the title. The expression
    /// must be non-blank.
    /// </summary>
    public DerivedColumn(string title, string expression)
      : base(title, title) // also set the title so is preferred when constructing output identifier
    {
      if (string.IsNullOrWhiteSpace(expression))
      {
        throw new ArgumentException("expression");
      }

      Expression = expression;
    }

    /// <summary>
    /// The SQL expression to derive the column in the form <v><expression> as <output identifier></v>.
    /// </summary>
    public string Expression { get; }

    /// <summary>
    /// The expression is inserted into SQL exactly as given, followed by " as " and the output
    /// identifier.
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0} as {1}", Expression, OutputIdentifier);
    }
  }
}
