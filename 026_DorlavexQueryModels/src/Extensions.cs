/*
 * Collects internal extension helpers: an add that skips items already present, a lowercase-hex
 * MD5 digest of a string's ASCII bytes, reflection-based copying of properties between objects of
 * different types, a test of whether a string equals one of several non-blank strings, and XML
 * round-tripping through XmlSerializer. The helpers share no state except the read-only widening
 * table. Property copying consults that table to decide whether a source value may be written into
 * a target property of another numeric type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Dorlavex.QueryModels
{
	internal static class Extensions
	{
		/// <summary>
		/// Maps each numeric source type to the types C# converts it to implicitly. This lets
		/// CopyProperties accept an int source for a long target even though long is not assignable
		/// from int. Types that are not keys, such as decimal, double and bool, are matched only by
		/// assignability.
		/// </summary>
		private static readonly Dictionary<Type, List<Type>> s_implicitCasts = new Dictionary<Type, List<Type>>
		{
			{
				typeof (sbyte), new List<Type>
				{
					typeof (short),
					typeof (int),
					typeof (long),
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (byte), new List<Type>
				{
					typeof (short),
					typeof (ushort),
					typeof (int),
					typeof (uint),
					typeof (long),
					typeof (ulong),
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (short), new List<Type>
				{
					typeof (int),
					typeof (long),
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (ushort), new List<Type>
				{
					typeof (int),
					typeof (uint),
					typeof (long),
					typeof (ulong),
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (int), new List<Type>
				{
					typeof (long),
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (uint), new List<Type>
				{
					typeof (long),
					typeof (ulong),
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (long), new List<Type>
				{
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (char), new List<Type>
				{
					typeof (ushort),
					typeof (int),
					typeof (uint),
					typeof (long),
					typeof (ulong),
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
			{
				typeof (float), new List<Type>
				{
					typeof (double)
				}
			},
			{
				typeof (ulong), new List<Type>
				{
					typeof (float),
					typeof (double),
					typeof (decimal)
				}
			},
		};

		/// <summary>
		/// Adds only when the collection's own Contains reports the item absent, so "duplicate"
		/// follows the item type's Equals and the collection's comparer.
		/// </summary>
		internal static void AddUnique<T>(this ICollection<T> list, T item)
		{
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}

		/// <summary>
		/// Returns 32 lowercase hex characters, two per byte of the 16-byte hash. ASCII encoding
		/// turns each non-ASCII character into '?' before hashing.
		/// </summary>
		internal static string CalculateMd5(this string input)
		{
			// step 1, calculate MD5 hash from input
			var md5 = MD5.Create();
			var inputBytes = Encoding.ASCII.GetBytes(input);
			var hash = md5.ComputeHash(inputBytes);

			// step 2, convert byte array to hex string
			var sb = new StringBuilder();
			for (var i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Copies readable public properties of source onto same-named or mapped writable
		/// properties of target. The include and exclude lists match source names
		/// case-insensitively. The map is looked up by source name and yields the target name.
		/// Pairs whose types are neither assignable nor an implicit numeric widening are skipped
		/// silently.
		/// </summary>
		internal static void CopyProperties(this object target, object source,
			IEnumerable<string> includeProperties = null, IEnumerable<string> excludeProperties = null, Dictionary<string, string> propertiesMap = null)
		{
			var properties = source.GetType().GetProperties();
			foreach (var prop in properties)
			{
				if (includeProperties != null && !includeProperties.Contains(prop.Name, StringComparer.OrdinalIgnoreCase))
				{
					continue;
				}
				if (excludeProperties != null && excludeProperties.Contains(prop.Name, StringComparer.OrdinalIgnoreCase))
				{
					continue;
				}
				var propName = prop.Name;
				string mappedName;
				if (propertiesMap != null && propertiesMap.TryGetValue(prop.Name, out mappedName))
				{
					propName = mappedName;
				}
				var targetProp = target.GetType().GetProperty(propName);
				if (targetProp == null || !targetProp.CanWrite)
				{
					continue;
				}
				if ((s_implicitCasts.ContainsKey(prop.PropertyType) && s_implicitCasts[prop.PropertyType].Contains(targetProp.PropertyType))
					|| targetProp.PropertyType.IsAssignableFrom(prop.PropertyType))
				{
					var value = prop.GetValue(source, null/*indexers*/);
					// Reflection does not widen into decimal, so numeric sources bound for a
					// decimal target are converted explicitly. Convert.ToDecimal rejects char, so
					// a char goes through int first: 'A' becomes 65, then 65m.
					if (targetProp.PropertyType == typeof(decimal) && s_implicitCasts.ContainsKey(prop.PropertyType))
					{
						value = Convert.ToDecimal(value is char ? (object)(int)(char)value : value);
					}
					targetProp.SetValue(target, value);
				}
			}
		}

		/// <summary>
		/// Uses a case-sensitive ordinal match. A blank value never matches and blank candidates
		/// are ignored, so EqualsOneOf(" ", " ") is false and EqualsOneOf("a", null, "a") is true.
		/// </summary>
		internal static bool EqualsOneOf(this string value, params string[] values)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return false;
			}

			foreach (var item in values)
			{
				if (string.IsNullOrWhiteSpace(item))
				{
					continue;
				}

				if (value == item)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null, empty or whitespace-only string yields default(T), such as null for reference
		/// types, rather than reaching the serializer.
		/// </summary>
		internal static T FromXmlString<T>(this string xmlString)
		{
			if (string.IsNullOrWhiteSpace(xmlString))
			{
				return default(T);
			}

			var serializer = new XmlSerializer(typeof(T));
			using (TextReader stringReader = new StringReader(xmlString))
			{
				return (T)serializer.Deserialize(stringReader);
			}
		}

		/// <summary>
		/// Writes no XML declaration. The empty prefix mapping suppresses the xsi and xsd namespace
		/// declarations that XmlSerializer adds by default.
		/// </summary>
		internal static string ToXmlString<T>(this T thingToSerialize, bool isIndented)
		{
			using (var ms = new MemoryStream())
			{
				using (TextWriter textWriter = new StreamWriter(ms))
				{
					var namespaces = new XmlSerializerNamespaces();
					namespaces.Add(string.Empty, string.Empty);
					using (var writer = XmlWriter.Create(textWriter, new XmlWriterSettings
					{
						OmitXmlDeclaration = true,
						Indent = isIndented
					}))
					{
						var serializer = new XmlSerializer(typeof(T));
						serializer.Serialize(writer, thingToSerialize, namespaces);
						// The writers are flushed into the stream before it is read, as Serialize
						// does not always do so (Mono's does not). A UTF-8 BOM written by the
						// StreamWriter would appear at the start of the returned string.
						writer.Flush();
						textWriter.Flush();
						return Encoding.UTF8.GetString(ms.ToArray());
					}
				}
			}
		}
	}
}
