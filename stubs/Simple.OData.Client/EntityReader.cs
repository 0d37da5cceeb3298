// Replacement for the Simple.OData.Client library: fills typed entities from OData JSON by
// reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    internal static class EntityReader
    {
        /// <summary>
        /// Creates an entity of <paramref name="type"/> and sets its declared properties from the
        /// JSON members of the same name (any case). When <paramref name="propertiesMember"/> names
        /// a dictionary property, every other member (except annotations) goes into it.
        /// </summary>
        public static object ReadObject(JObject json, Type type, string propertiesMember)
        {
            object entity = Activator.CreateInstance(type);
            PropertyInfo dictionaryProperty = propertiesMember == null ? null : FindProperty(type, propertiesMember);
            IDictionary<string, object> open = null;
            if (dictionaryProperty != null)
            {
                open = (IDictionary<string, object>)dictionaryProperty.GetValue(entity);
                if (open == null)
                {
                    open = new Dictionary<string, object>();
                    dictionaryProperty.SetValue(entity, open);
                }
            }
            foreach (JProperty member in json.Properties())
            {
                if (member.Name.Contains("@odata."))
                    continue;
                PropertyInfo property = FindProperty(type, member.Name);
                if (property != null)
                {
                    if (property != dictionaryProperty && property.CanWrite)
                        property.SetValue(entity, ReadValue(member.Value, property.PropertyType));
                }
                else if (open != null)
                {
                    open[member.Name] = ToClr(member.Value);
                }
            }
            return entity;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Converts a JSON value to <paramref name="type"/>: lists, nested entities or plain values.</summary>
        private static object ReadValue(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (token is JArray array && type != typeof(string))
            {
                Type element = ElementType(type);
                if (element != null)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JToken item in array)
                        list.Add(ReadValue(item, element));
                    if (type.IsAssignableFrom(list.GetType()))
                        return list;
                }
            }
            if (token is JObject obj && type.IsClass && type != typeof(string) && !typeof(IDictionary).IsAssignableFrom(type))
                return ReadObject(obj, type, null);
            return token.ToObject(type);
        }

        private static Type ElementType(Type type)
        {
            Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        /// <summary>A JSON primitive as string, long, double, bool or null; objects and arrays stay tokens.</summary>
        private static object ToClr(JToken token)
        {
            return token is JValue value ? value.Value : token;
        }
    }
}
