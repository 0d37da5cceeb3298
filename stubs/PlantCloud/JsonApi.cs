// Replacement for the JSON:API model and serialization library (Autodesk.JsonApi): documents of
// resources, reading a document, and turning a resource's attributes into a typed object.
using System;
using System.Collections.Generic;
using Autodesk.JsonApi.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.JsonApi.Model
{
    public class ApiResource
    {
        /// <summary>Primitive values as .NET values; objects and arrays as JToken.</summary>
        public IDictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
    }

    public class ApiDocument
    {
        public List<ApiResource> Resources { get; set; } = new List<ApiResource>();
    }
}

namespace Autodesk.JsonApi.Serialization
{
    public static class JsonApiConvert
    {
        /// <summary>Fills a new T from the resource's attributes, matched by property name.</summary>
        public static T Deserialize<T>(ApiResource resource, JsonSerializerSettings settings)
        {
            JsonSerializer serializer = settings == null ? JsonSerializer.CreateDefault() : JsonSerializer.Create(settings);
            JObject attributes = JObject.FromObject(resource.Attributes ?? new Dictionary<string, object>(), serializer);
            return attributes.ToObject<T>(serializer);
        }
    }

    /// <summary>
    /// Reads a JSON:API document, whose "data" is an array of resources, into an ApiDocument.
    /// Read only.
    /// </summary>
    public class DocumentJsonConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ApiDocument);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            ApiDocument document = new ApiDocument();
            foreach (JObject item in JObject.Load(reader)["data"])
                document.Resources.Add(ReadResource(item));
            return document;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static ApiResource ReadResource(JObject item)
        {
            ApiResource resource = new ApiResource();
            if (item["attributes"] is JObject attributes)
            {
                foreach (JProperty property in attributes.Properties())
                    resource.Attributes[property.Name] = property.Value is JValue value ? value.Value : property.Value;
            }
            return resource;
        }
    }
}
