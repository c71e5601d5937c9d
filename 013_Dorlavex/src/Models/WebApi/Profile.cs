/*
 * A profile with a system flag and boolean settings keyed by string.
 */
using System.Collections.Generic;

namespace Dorlavex.Models.WebApi
{
    public class Profile : WebApiObject
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsSystemProfile { get; set; }
        public Dictionary<string, bool> Settings { get; set; }
    }
}
