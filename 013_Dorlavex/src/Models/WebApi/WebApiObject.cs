/*
 * A base class for web API objects, with two reflection helpers. One turns public properties into
 * a dictionary. The other builds a display key from the property marked with
 * ValidationKeyAttribute.
 */
using Dorlavex.Models.Validators;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorlavex.Models.WebApi
{
    public abstract class WebApiObject
    {
        /// <summary>
        /// A null or empty list includes every property. Otherwise names match case-insensitively.
        /// If two property names produce the same key, Dictionary.Add throws ArgumentException.
        /// </summary>
        public Dictionary<string, object> ToCamelCaseDictionary(List<string> properties = null)
        {
            var propertyDictionary = new Dictionary<string, object>();
            var properties2 = GetType().GetProperties();
            foreach (var property in properties2)
            {
                if (properties == null || properties.Count == 0 || properties.Contains(property.Name, StringComparer.OrdinalIgnoreCase))
                {
                    propertyDictionary.Add(property.Name.LeadingUpperCharactersToLower(), property.GetValue(this));
                }
            }
            return propertyDictionary;
        }

        /// <summary>
        /// Uses the first ValidationKeyAttribute property and returns null when there is none. A
        /// non-default key value wins. Otherwise the property named by AlternateKeyProperty is
        /// tried. For example, an int ID of 0 with Name "Q1" gives "Name:Q1" when Name is the
        /// alternate and showKeyPropertyName is true.
        /// </summary>
        public string ToValidationKeyString(bool showKeyPropertyName = false)
        {
            var properties = GetType().GetProperties();
            var keyProperty = properties
                .Where(p => Attribute.IsDefined(p, typeof(ValidationKeyAttribute)))
                .FirstOrDefault();

            if (keyProperty == null)
            {
                return null;
            }

            var attributeInstance = keyProperty.GetCustomAttributes(typeof(ValidationKeyAttribute), true).FirstOrDefault() as ValidationKeyAttribute;

            var keyPropertyType = keyProperty.PropertyType;
            // The default value is 0-like for value types and null for reference types. A key at
            // its default counts as unset.
            var defaultKeyValue = keyPropertyType.IsValueType ? Activator.CreateInstance(keyPropertyType) : null;
            var keyPropertyValue = keyProperty.GetValue(this);

            // Value types are compared with Equals, because their boxed values are never
            // reference-equal. Reference types use !=, which here is a null check.
            if ((keyPropertyType.IsValueType && !keyPropertyValue.Equals(defaultKeyValue)) || (!keyPropertyType.IsValueType && keyPropertyValue != defaultKeyValue))
            {
                return (showKeyPropertyName ? $"{keyProperty.Name}:" : "") + keyPropertyValue.ToString();
            }

            var alternateKeyProperty = properties
                .Where(p => p.Name == attributeInstance.AlternateKeyProperty)
                .FirstOrDefault();

            var alternateKeyPropertyType = alternateKeyProperty.PropertyType;
            var defaultAlternateKeyValue = alternateKeyPropertyType.IsValueType ? Activator.CreateInstance(alternateKeyPropertyType) : null;
            var alternateKeyPropertyValue = alternateKeyProperty.GetValue(this);

            if ((alternateKeyPropertyType.IsValueType && !alternateKeyPropertyValue.Equals(defaultAlternateKeyValue)) || (!alternateKeyPropertyType.IsValueType && alternateKeyPropertyValue != defaultAlternateKeyValue))
            {
                return (showKeyPropertyName ? $"{alternateKeyProperty.Name}:" : "") + alternateKeyPropertyValue.ToString();
            }

            // When both keys are unset, a value-type key still prints its default, such as "ID:0".
            // A reference-type key prints "null".
            return (showKeyPropertyName ? $"{keyProperty.Name}:" : "") + (keyPropertyType.IsValueType ? keyPropertyValue.ToString() : "null");
        }
    }
}
