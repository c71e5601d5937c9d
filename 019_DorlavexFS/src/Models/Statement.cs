/*
 * Statement models: a statement header, a statement with its detail rows, each detail row with its
 * type and formula, and a saved layout. StatementDetail parses its Expression on demand and keeps
 * the result until the expression changes. Details that depend on it use the parsed keywords. Two
 * details count as equal when they share a statement and an Identifier.
 */
using Dorlavex.FS.Calculation;
using Dorlavex.FS.Calculation.Expressions;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Validation;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Dorlavex.FS.Models
{
    public class Statement : IIdentifiableInValidationResult
    {
        public int DatabaseID { get; set; }
        public int ID { get; set; }
        public Guid GlobalID { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// New statements are enabled unless set otherwise.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        public string Name { get; set; }
        public string TopLevelDimension { get; set; }
        public Guid TopLevelDimensionGlobalID { get; set; }
        public string Type { get; set; }
        public bool UsesExistingTLD { get; set; }
        public bool IsDeleted { get; set; }

        public string GetIdentifier()
        {
            return $"{ID}:{Name}";
        }
    }

    public class StatementWithDetails : Statement
    {
        /// <summary>
        /// Details are listed first, then CopyProperties is called with the source statement on the
        /// new object.
        /// </summary>
        public static StatementWithDetails FromStatement(Statement statement, IEnumerable<StatementDetail> details)
        {
            var statementWithDetails = new StatementWithDetails
            {
                Details = details.ToList()
            };
            statementWithDetails.CopyProperties(statement);

            return statementWithDetails;
        }

        public List<StatementDetail> Details { get; set; } = new List<StatementDetail>();
    }

    public class StatementDetail : IVertex, IIdentifiableInValidationResult
    {
        [Newtonsoft.Json.JsonIgnore]
        public static IEnumerable<string> AvailableKeywords = new List<string>
        {
            "DaysInPeriod"
        };


        [Newtonsoft.Json.JsonIgnore]
        public static IEnumerable<string> AvailableFunctions = new List<string>
        {
            "avg",
            "bal",
            "stat",
            "acc"
        };

        /// <summary>
        /// The expression is parsed on first read and cached; the result is null while Expression
        /// is null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ExpressionParser ParsedExpression
        {
            get
            {
                if (_parsedExpression == null && Expression != null)
                {
                    _parsedExpression = new ExpressionParser(Expression);
                }

                return _parsedExpression;
            }
        }
        private ExpressionParser _parsedExpression;
        private string _expression;

        /// <summary>
        /// Keyword contents from the parsed expression with duplicates removed, or a new empty list
        /// when there is no expression.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IList<string> DependencyIdentifiers
        {
            get
            {
                if (ParsedExpression != null)
                {
                    return ParsedExpression.Keywords.Select(keyword => keyword.Content).Distinct().ToList();
                }

                return new List<string>();
            }
        }
        public string Expression
        {
            get
            {
                return _expression;
            }
            // Clearing the cache forces the next ParsedExpression read to parse the new text.
            set
            {
                _parsedExpression = null;
                _expression = value;
            }
        }

        [StringLength(30)]
        public string Format { get; set; }
        public int ID { get; set; }
        [StringLength(32)]
        public string Identifier { get; set; }
        /// <summary>
        /// The Is* type checks compare Type exactly, so case and spelling must match, for example
        /// "Balance".
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsBalance
        {
            get { return this.Type == "Balance"; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsCalculation
        {
            get { return this.Type == "Calculation"; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsGroup
        {
            get { return this.Type == "Group"; }
        }

        /// <summary>
        /// Spacers and headings are the only presentation rows.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsPresentation
        {
            get { return this.IsSpacer || this.IsHeading; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsSpacer
        {
            get { return this.Type == "Spacer"; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsHeading
        {
            get { return this.Type == "Heading"; }
        }

        public bool IsRevenue { get; set; }
        public bool IsSignFlipped { get; set; }
        public bool LowerIsBetter { get; set; }
        public bool IsEquity { get; set; }
        public bool IsHidden { get; set; }
        public string Name { get; set; }
        public int Sequence { get; set; }
        public int StatementID { get; set; }
        [StringLength(32)]
        public string Type { get; set; }

        /// <summary>
        /// Null, a different runtime type or a different StatementID or Identifier makes two
        /// details unequal; the other properties are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }
            // After the type check above the cast cannot yield null, so the typed overload gets a
            // real object.
            return Equals(obj as StatementDetail);
        }

        /// <summary>
        /// Reads other without a null check; the override above removes null before calling here.
        /// </summary>
        public bool Equals(StatementDetail other)
        {
            return StatementID == other.StatementID && string.Equals(Identifier, other.Identifier);
        }

        /// <summary>
        /// Hashes the same two fields Equals compares, so equal details always share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)Shared.Helpers.HashCode.Start
                .Hash(StatementID)
                .Hash(Identifier);
        }

        public string GetIdentifier()
        {
            return Identifier;
        }
    }

    public class StatementLayout : IIdentifiableInValidationResult
    {
        public int ID { get; set; }
        /// <summary>
        /// Nullable, so a layout can have no database.
        /// </summary>
        public int? DatabaseID { get; set; }
        public string Name { get; set; }
        public string Columns { get; set; }
        public string View { get; set; }
        public string StatementType { get; set; }
        public int Version { get; set; }

        public string GetIdentifier()
        {
            return $"{ID}:{Name}";
        }
    }
}
