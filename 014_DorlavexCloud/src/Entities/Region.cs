using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Region
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
