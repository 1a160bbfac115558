// Stand-in for UnityEngine.JsonUtility: JSON of public and [SerializeField] fields, handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldContractResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None
        };

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var serializer = JsonSerializer.Create(settings);
            using (var text = new StringWriter())
            using (var writer = new JsonTextWriter(text))
            {
                serializer.Serialize(writer, obj);
                writer.Flush();
                return text.ToString();
            }
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Internal here, whereas Unity's JsonUtility.FromJsonOverwrite is public.
        /// </summary>
        internal static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            try
            {
                JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private class FieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                var seen = new HashSet<string>();
                for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    if (typeof(Object).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly)
                    {
                        break;
                    }
                    var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    foreach (FieldInfo field in type.GetFields(flags))
                    {
                        if (IsSerializedField(field) && seen.Add(field.Name))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                Type fieldType = ((FieldInfo)member).FieldType;
                if (fieldType.IsArray || typeof(IList).IsAssignableFrom(fieldType))
                {
                    property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                }
                // Only strings, arrays and lists get the empty-for-null value, so a null field of
                // a serializable class is written as null here; Unity keeps no null for such a
                // field and writes an instance with default values.
                if (fieldType == typeof(string) || fieldType.IsArray || typeof(IList).IsAssignableFrom(fieldType))
                {
                    property.ValueProvider = new EmptyForNullValueProvider(property.ValueProvider, fieldType);
                }
                return property;
            }

            private static bool IsSerializedField(FieldInfo field)
            {
                if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
                {
                    return false;
                }
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                {
                    return false;
                }
                return IsSerializableType(field.FieldType, true);
            }

            private static bool IsSerializableType(Type type, bool allowCollection)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    return true;
                }
                if (type.IsArray)
                {
                    return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
                }
                if (type.IsGenericType)
                {
                    return allowCollection && type.GetGenericTypeDefinition() == typeof(List<>)
                        && IsSerializableType(type.GetGenericArguments()[0], false);
                }
                if (typeof(Object).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type))
                {
                    return false;
                }
                if (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.", StringComparison.Ordinal)))
                {
                    return false;
                }
                if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
                {
                    return true;
                }
                return type.IsSerializable;
            }
        }

        // Writes a null string, array or list as empty, as the engine never stores null for them.
        private class EmptyForNullValueProvider : IValueProvider
        {
            private readonly IValueProvider inner;
            private readonly Type type;

            public EmptyForNullValueProvider(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                if (type == typeof(string))
                {
                    return string.Empty;
                }
                if (type.IsArray)
                {
                    return Array.CreateInstance(type.GetElementType(), 0);
                }
                return Activator.CreateInstance(type);
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }
    }
}
