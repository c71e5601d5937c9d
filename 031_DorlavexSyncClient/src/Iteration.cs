/*
 * Holds a named, enableable set of parameters with a generated Guid id. Sequence and IsSelected
 * are kept out of XML serialization. ParametersString joins the parameters as "name:display"
 * pairs, so masked values appear as asterisks, for example "Host:db1, Password:****".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Dorlavex.Sync.Client
{
    public class Iteration : IIteration, IWithParameters
    {
        public string Name { get; set; }

        public Guid Id { get; set; } = Guid.NewGuid();

        public bool IsEnabled { get; set; }

        public List<Parameter> Parameters { get; set; }

        [XmlIgnore]
        public int Sequence { get; set; }

        public string ParametersString => string.Join(", ", Parameters.Select(param => param.Name + ":" + param.DisplayValue));

        [XmlIgnore]
        public bool IsSelected { get; set; }

        public Iteration()
        {
            Parameters = new List<Parameter>();
        }
    }
}
