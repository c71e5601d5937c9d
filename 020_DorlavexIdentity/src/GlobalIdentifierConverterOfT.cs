/*
 * Maps an int property to and from a global-identifier string in JSON for entity type T. Instances
 * made with the public constructors carry no lookup. On each call they search the serializer's
 * Converters for the first GlobalIdentifierConverter<T>, expected to be one built with the
 * internal constructor, which holds the lookup and a Disabled switch. A disabled registered
 * instance sends the value through the first registered IntConverter as a plain number; an enabled
 * one does the conversion itself. With no registered instance, or when called on the registered
 * instance itself, both directions throw ApplicationException.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Dorlavex.Identity
{
    public class GlobalIdentifierConverter<T> : JsonConverter<int>
        where T : IGlobalIdentifiable<T, int>
    {
        private IGlobalIdentifierLookup GlobalIDLookup { get; }
        private bool Disabled { get; }
        private bool AllowNoLookup { get; }

        public GlobalIdentifierConverter()
            : this(true)
        { }

        public GlobalIdentifierConverter(bool allowNoLookup)
        {
            // Marks this as a forwarding instance; its own lookup stays null, so it only delegates
            // and never converts directly.
            LookForExistingConverter = true;
            GlobalIDLookup = null;
            Disabled = false;
            AllowNoLookup = allowNoLookup;
        }

        internal GlobalIdentifierConverter(IGlobalIdentifierLookup globalIdLookup, bool disabled)
        {
            LookForExistingConverter = false;
            GlobalIDLookup = globalIdLookup;
            Disabled = disabled;
            AllowNoLookup = false;
        }

        private bool LookForExistingConverter { get; }

        public override void WriteJson(JsonWriter writer, int value, JsonSerializer serializer)
        {
            if (LookForExistingConverter)
            {
                var existingConverter = serializer.Converters.OfType<GlobalIdentifierConverter<T>>().FirstOrDefault();
                if (existingConverter != null)
                {
                    if (existingConverter.Disabled)
                    {
                        // An IntConverter must also be in the same Converters list, since
                        // FirstOrDefault yields null when none is registered.
                        serializer.Converters.OfType<IntConverter>().FirstOrDefault().WriteJson(writer, value, serializer);
                        return;
                    }
                    else
                    {
                        existingConverter.WriteJson(writer, value);
                        return;
                    }
                }
            }
            throw new System.ApplicationException("GlobalIdentifierConverters not set up properly");
        }

        private void WriteJson(JsonWriter writer, int value)
        {
            writer.WriteValue(GlobalIDLookup.ToGlobalId<T>(value));
        }

        public override int ReadJson(JsonReader reader, Type objectType, int existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (LookForExistingConverter)
            {
                var existingConverter = serializer.Converters.OfType<GlobalIdentifierConverter<T>>().FirstOrDefault();
                if (existingConverter != null)
                {
                    if (existingConverter.Disabled)
                    {
                        return serializer.Converters.OfType<IntConverter>().FirstOrDefault().ReadJson(reader, objectType, existingValue, hasExistingValue, serializer);
                    }
                    else
                    {
                        // The allowNoLookup flag comes from this forwarding instance, not from the
                        // registered one, whose flag the internal constructor fixes at false.
                        return existingConverter.ReadJson(reader, AllowNoLookup);
                    }
                }
            }
            throw new System.ApplicationException("GlobalIdentifierConverters not set up properly");
        }

        private int ReadJson(JsonReader reader, bool allowNoLookup)
        {
            // Convert.ToString turns the current token value into text before parsing, and the
            // reader path goes into the context message for errors.
            var globalId = GlobalIdentifier.From(Convert.ToString(reader.Value));
            return globalId.ToId<T>(GlobalIDLookup, $"Json Deserialization, reader Path is {reader.Path}", allowNoLookup);
        }
    }
}
