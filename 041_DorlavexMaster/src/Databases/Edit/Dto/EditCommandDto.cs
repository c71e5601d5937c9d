/*
 * Holds the raw fields of one edit command in a string-keyed dictionary. Its helpers read a field
 * as a string or a list of strings, and turn lookup and cast errors into failed Results instead of
 * exceptions. ToModel hands the whole dictionary to EditCommandMapper to build the typed command.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Newtonsoft.Json.Linq;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Databases.Edit.Mappers;

namespace Dorlavex.Master.Databases.Edit.Dto
{
    public class EditCommandDto : Dictionary<string, object>
    {
        public Result<string> GetString(string key)
        {
            return GetValue(key).MapTry(value => (string)value);
        }

        public Result<IEnumerable<string>> GetStrings(string key)
        {
            // A list value must be a Newtonsoft JArray, as produced by JSON deserialisation into
            // object. Any other type fails the first cast.
            return GetValue(key)
                .MapTry(value => (JArray) value)
                .MapTry(values => values.Select(value => (string) value));
        }

        Result<object> GetValue(string key)
        {
            // The indexer throws for a missing key. Result.Try turns that into a failure whose
            // message names the key.
            return Result
                .Try(() => this[key])
                .MapError(_ => $"Failed to get the value for the key '{key}'.");
        }

        public Result<IEditCommand> ToModel()
        {
            return EditCommandMapper.Map(this);
        }
    }
}
