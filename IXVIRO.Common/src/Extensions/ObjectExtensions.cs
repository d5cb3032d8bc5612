using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace IXVIRO.Common.Extensions
{
    /// <summary>
    /// Provides extension methods for copying values between object instances by property name
    /// with optional exclusions and forced updates.
    /// </summary>
    /// <remarks>
    /// This extension class is designed for scenarios where a DataTransfer Object (DTO) type is
    /// <i>intentionally fully overlapped</i> with some subset of the target’s properties.
    /// It lets you selectively assign values without per-property boilerplate code.
    /// </remarks>
    public static class ObjectExtensions
    {
        #region UpdateFrom

        /// <summary>
        /// Copies property values from a source object to this instance by matching property names
        /// and assignable types. Value types are copied directly; reference types are shared by reference.
        /// </summary>
        /// <typeparam name="T">The type of the target object.</typeparam>
        /// <param name="target">The target object to update.</param>
        /// <param name="source">The source object to read property values from.</param>
        public static void UpdateFrom<T>(this T target, object source)
        {
            // The result list is discarded; this overload passes no field filter and no forced
            // update, so it copies every matching property whose value differs.
            UpdateFrom(target, source, null);
        }

        /// <summary>
        /// Copies property values from a source object to this instance by matching property names
        /// and assignable types, optionally restricted to a specific set of property names.
        /// No exceptions are thrown for missing or incompatible properties — they’re simply skipped.
        /// </summary>
        /// <typeparam name="T">The type of the target object.</typeparam>
        /// <param name="target">The target object to update.</param>
        /// <param name="source">The source object to read property values from.</param>
        /// <param name="fields">
        /// Optional. A list of property names to restrict the update to; only these will be assigned
        /// (if they exist and are compatible). Comparison is case-insensitive, trims whitespace,
        /// and de-duplicates the list. If null, attempts all properties.
        /// </param>
        /// <param name="forceUpdate">Optional. If true, performs updates even when property values are present and equal.</param>
        /// <returns>A list of the names of the updated fields.</returns>
        /// <remarks>
        /// <para>
        /// The <paramref name="fields"/> parameter overrides all other settings and allows callers to
        /// explicitly specify which fields should be updated — for example, applying only a subset of
        /// changes from a front-end request to an entity.
        /// </para>
        /// <para>
        /// Matching is by case-insensitive property name.
        /// </para>
        /// <para>
        /// By default, a target is not updated if the target property is currently present in the target
        /// and the target and source property values are equivalent.
        /// </para>
        /// </remarks>
        /// <example>
        /// // Update a Part entity based on a PartUpdateRequest:
        /// var partRequest = new PartUpdateRequest
        /// {
        ///     Description = "Carburetor Assembly",
        /// };
        /// var updatedFields = part.UpdateFrom(
        ///     partRequest,
        ///     fields: new[] { "Description" });
        /// </example>
        public static List<string> UpdateFrom<T>(
            this T target,
            object source,
            IEnumerable<string> fields = null,
            bool forceUpdate = false)
        {
            // Always returned non-null, so callers can check Count without a null test, including
            // when target or source is null.
            var updatedFields = new List<string>();

            if (target == null || source == null)
            {
                return updatedFields;
            }

            // typeof(T) is the static type, not the runtime type; a target passed as a base type
            // or object only exposes that type's properties.
            var targetType = typeof(T);
            var sourceType = source.GetType();

            // If explicit fields are provided, handle only those
            if (fields != null)
            {
                // Blank names are dropped before trimming, so "  " never reaches the lookup;
                // Distinct keeps " Name " and "name" from being assigned twice.
                foreach (var name in fields
                             .Where(f => !string.IsNullOrWhiteSpace(f))
                             .Select(f => f.Trim())
                             .Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    // The lookup ignores case, so a field listed as "description" still matches
                    // Description on both types.
                    var targetProp = targetType.GetCachedProperty(name);
                    var sourceProp = sourceType.GetCachedProperty(name);

                    // A name missing on either side, or a read-only target, is skipped with no
                    // error and never appears in the returned list.
                    if (targetProp == null || !targetProp.CanWrite || sourceProp == null || !sourceProp.CanRead)
                    {
                        continue; // skip silently
                    }

                    var value = sourceProp.GetValue(source);
                    // Equals uses the value's own override; reference types without one compare by
                    // identity, so an equal but distinct object still counts as changed.
                    if (!Equals(targetProp.GetValue(target), value) || forceUpdate)
                    {
                        // A null source value is type-checked like any other, so it is written
                        // only where the declared types are assignable.
                        if (targetProp.PropertyType.IsAssignableFrom(sourceProp.PropertyType))
                        {
                            targetProp.SetValue(target, value);
                            updatedFields.Add(targetProp.Name);
                        }
                    }
                }

                // When a field list is given, properties outside it are never touched, even if
                // they differ.
                return updatedFields;
            }

            // Otherwise: iterate target properties and find same-name source property
            var targetProps = targetType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (var targetProp in targetProps)
            {
                if (!targetProp.CanWrite)
                {
                    continue;
                }

                // Lookups go through the shared cache, so repeated updates between the same types
                // avoid repeated reflection scans.
                var sourceProp = sourceType.GetCachedProperty(targetProp.Name);

                if (sourceProp == null || !sourceProp.CanRead)
                {
                    continue; // skip silently
                }

                var value = sourceProp.GetValue(source);

                // forceUpdate only bypasses the equality test; an incompatible type is still
                // skipped below.
                if (!Equals(targetProp.GetValue(target), value) || forceUpdate)
                {
                    // Assignability is checked on declared types, so int to long or long to int is
                    // skipped even when the value would fit; a null value is checked the same way.
                    if (targetProp.PropertyType.IsAssignableFrom(sourceProp.PropertyType))
                    {
                        targetProp.SetValue(target, value);
                        updatedFields.Add(targetProp.Name);
                    }
                }
            }

            return updatedFields;
        }
        #endregion

        #region FromJsonString / ToJsonString

        /// <summary>
        /// Converts an object to its JSON string representation without requiring
        /// compile-time type safety — useful when working with dynamic types or adding
        /// logging statements rapidly during development.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>A JSON string representation of the object.</returns>
        /// <remarks>
        /// This method uses <see cref="System.Text.Json.JsonSerializer"/> under the hood.
        /// For complex types where constructor-based deserialization is required,
        /// consider using source generation to avoid runtime reflection (faster + AOT-safe).
        /// </remarks>
        /// <example>
        /// <code>
        /// var data = new { id = 1, name = "Widget", active = true };
        /// Console.WriteLine(data.ToJsonString());
        /// // → { "id": 1, "name": "Widget", "active": true }
        /// </code>
        /// </example>
        public static string ToJsonString(this object obj)
        {
            // A new options object is built on every call, so indentation here cannot be changed
            // globally by other code.
            return JsonSerializer.Serialize(obj, new JsonSerializerOptions
            {
                WriteIndented = true
            });
        }
        
        /// <summary>
        /// Converts an object to its JSON string representation using compile-time type
        /// information for a modest performance gain.
        /// </summary>
        /// <typeparam name="T">The type of the object being serialized.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>A JSON string representation of the object.</returns>
        public static string ToJsonString<T>(this T obj)
        {
            return JsonSerializer.Serialize<T>(obj, new JsonSerializerOptions()
            {
                WriteIndented = true
            });
        }

        /// <summary>
        /// Converts a JSON string into an instance of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The target type of the deserialized object.</typeparam>
        /// <param name="s">The JSON string to deserialize.</param>
        /// <returns>An instance of <typeparamref name="T"/> representing the JSON data.</returns>
        /// <exception cref="ArgumentException">Thrown when the input string is null, empty or whitespace.</exception>
        /// <exception cref="JsonException">Thrown when deserialization fails due to invalid JSON format or mismatched type.</exception>
        /// <remarks>
        /// <para>
        /// Comparable to Python’s <c>json.loads()</c>, this method takes a JSON string produced
        /// by <see cref="ToJsonString{T}"/> (or any valid JSON source) and reconstructs it into
        /// the specified .NET type.
        /// </para>
        /// <para>
        /// The method uses <see cref="System.Text.Json.JsonSerializer"/> under the hood,
        /// with <see cref="JsonSerializerOptions.PropertyNameCaseInsensitive"/> enabled to allow
        /// flexible JSON/property name matching. For best reliability, ensure the target type
        /// can be instantiated through a default constructor.
        /// </para>
        /// <para>
        /// For complex object graphs or strict performance-critical scenarios, consider
        /// using source generation (<c>[JsonSerializable]</c>) to avoid runtime reflection
        /// and improve AOT compatibility.
        /// </para>
        /// </remarks>
        /// <example>
        /// <code>
        /// string json = "{ \"Id\": 1, \"Name\": \"Widget\" }";
        /// var part = json.FromJsonString&lt;PartRequest&gt;();
        /// </code>
        /// </example>
        /// <seealso cref="ToJsonString{T}(T)"/>
        /// <seealso cref="ObjectExtensions.ToJsonString(object)"/>
        public static T FromJsonString<T>(this string s)
        {
            // Empty input is rejected up front because the serializer would otherwise throw a
            // JsonException with a less direct message.
            if (string.IsNullOrWhiteSpace(s))
                throw new ArgumentException("The input string cannot be null or whitespace.", nameof(s));

            //Case-insensitive matching for object property names —
            //so you don’t need to perfectly match the JSON keys to your model property names.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            // This refers to the DefaultIgnoreCondition property, which controls what happens
            // when a property value is missing or null during serialization and deserialization.
            // Control which properties are ignored during
            // serialization or deserialization based on their values.
            // WhenWritingNull: Ignores properties with Null values when writing (serializing).
            options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;

            // This handles records and classes with parameterized constructors automatically
            // as long as the JSON keys (case-insensitively) match the constructor parameter names.

            T? obj =  System.Text.Json.JsonSerializer.Deserialize<T>(s, options);

            // The literal JSON "null" deserializes to null; it is turned into an exception so
            // callers never receive null.
            if (obj == null)
                throw new JsonException("Invalid JSON");

            return obj;
        }

        #endregion

        #region ToType

        /// <summary>
        /// Converts an object—such as a Lambda proxy request—to the specified target type using
        /// <c>System.Text.Json</c> deserialization.
        /// </summary>
        /// <param name="data">
        /// The source object to convert. Supports <see cref="JsonElement"/> inputs or any
        /// object that can be serialized to JSON.
        /// </param>
        /// <param name="targetType">The type of object to return after conversion.</param>
        /// <returns>
        /// An object instance of type <paramref name="targetType"/> representing the deserialized
        /// contents of <paramref name="data"/>.
        /// </returns>
        public static object ToType(this object data, Type targetType)
        {
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            // A JsonElement is read directly; any other object is first serialized and then read
            // back as the target type.
            if (data is JsonElement element)
            {
                // If the object has a property named exactly "Body", only that property is
                // deserialized, as in a proxy request wrapper. This name match is case-sensitive,
                // unlike the options below.
                if (element.ValueKind == JsonValueKind.Object &&
                    element.TryGetProperty("Body", out var body))
                {
                    // GetRawText returns the property's JSON text; if Body holds a JSON string
                    // rather than an object, the target type must accept a string.
                    return JsonSerializer.Deserialize(body.GetRawText(), targetType, options);
                }

                return JsonSerializer.Deserialize(element.GetRawText(), targetType, options);
            }

            // The round trip uses default serializer options, so property names are written as
            // declared and then matched case-insensitively.
            return JsonSerializer.Deserialize(
                JsonSerializer.Serialize(data),
                targetType,
                options);
        }

        #endregion

        #region AllPropertiesNull

        /// <summary>
        /// Used determine if a lambda event body is empty, which may need some special handling
        /// </summary>
        public static bool AllPropertiesNull(this object obj)
        {
            if (obj == null)
                return true;

            // Only public instance properties are checked; an object with no properties counts as
            // all-null and returns true.
            var properties = obj.GetType().GetProperties();

            foreach (var property in properties)
            {
                // A value-type property is never null, so any object with such a property returns
                // false even when the value is zero.
                var value = property.GetValue(obj);
                if (value != null)
                    return false;
            }

            return true;
        }

        #endregion

        #region ThrowIfNull

        /// <summary>
        /// Throws an ArgumentNullException if the input is null.
        /// </summary>
        /// <typeparam name="T">Generic type to allow extension to any type.</typeparam>
        /// <param name="input">The input to be checked for null.</param>
        /// <param name="parameterName">The name of the parameter being checked.</param>
        /// <returns>The input if it's not null</returns>
        /// <exception cref="ArgumentNullException">Thrown when the input is null.</exception>
        public static T ThrowIfNull<T>(this T input, string parameterName)
        {
            if (input == null)
            {
                throw new ArgumentNullException(parameterName, $"{parameterName} can not be null.");
            }
            return input;
        }

        /// <summary>
        /// Throws an ArgumentNullException if the input is null.
        /// </summary>
        /// <typeparam name="T">Generic type to allow extension to any type.</typeparam>
        /// <param name="input">The input to be checked for null.</param>
        /// <param name="parameterName">The name of the parameter being checked.</param>
        /// <param name="message">The custom error message.</param>
        /// <returns>The input if it's not null</returns>
        /// <exception cref="ArgumentNullException">Thrown when the input is null.</exception>
        public static T ThrowIfNull<T>(this T input, string parameterName, string message)
        {
            if (input == null)
            {
                throw new ArgumentNullException(parameterName, $"{parameterName} can not be null. {message}");
            }
            return input;
        }
        #endregion

        #region GetCachedProperty

        private static readonly ConcurrentDictionary<(Type, string), PropertyInfo> _cache =
            new ConcurrentDictionary<(Type, string), PropertyInfo>();

        /// <summary>
        /// Gets a public instance property by case-insensitive name, caching the lookup per type and name.
        /// </summary>
        /// <param name="type">The type to search.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The matching property, or null if none exists.</returns>
        public static PropertyInfo GetCachedProperty(this Type type, string propertyName)
        {
            // The key keeps the caller's casing, so "Name" and "name" are cached as separate
            // entries that resolve to the same property. Failed lookups cache null too.
            return _cache.GetOrAdd((type, propertyName), key =>
                key.Item1.GetProperty(key.Item2,
                    BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public));
        }
        #endregion
    }
}
