/*
 * A source with its type, count of sync items and linked solution names.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.WebApi
{
    public class Source : WebApiObject
    {
        public int ID { get; set; }
        public List<string> LinkedSolutionNames { get; set; }
        public string Name { get; set; }
        public int SyncItemsCount { get; set; }
        public string Type { get; set; }
    }
}
