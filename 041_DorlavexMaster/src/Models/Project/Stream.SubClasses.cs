/*
 * Holds a transformed column definition, such as a case statement. Setting its title also builds a
 * SQL identifier, which is kept in ColumnName and left out of JSON and XML serialization.
 */
using System.Collections.Generic;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Databases.Design;

namespace Dorlavex.Master.Models.Project;

/// <summary>
/// TransformedColumns are columns that are transformed, for example case statements are transformations.
/// </summary>
public class TransformedColumn {
    [Newtonsoft.Json.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public FluentSql.Expression.Identifier ColumnName { get; private set; } = default!;

    public List<CaseLine> caseLines { get; set; }
    public int column { get; set; }
    public string defaultCaseExpression { get; set; }
    public string expression { get; set; }
    public int id { get; set; }

    string _columnName = default!;

    public string name { get; set; }
    public int position { get; set; }
    public int sourceItemID { get; set; }

    /// <summary>
    /// The setter builds the identifier through TransformedColumnMap.CreateIdentifier and takes its
    /// Value before storing the raw text, so title and ColumnName always change together.
    /// </summary>
    public string title {
        get {
            return _columnName;
        }
        set {
            ColumnName = TransformedColumnMap.CreateIdentifier(value).Value;

            _columnName = value;
        }
    }

    public MasterConstants.Designer.TransformType type { get; set; }
}
