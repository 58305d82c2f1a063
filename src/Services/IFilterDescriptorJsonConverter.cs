/*
 * Reads and writes Kendo filter descriptors that are declared through the IFilterDescriptor
 * interface, and on read picks the concrete class from the shape of the JSON.
 */
using Kendo.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Fiddler.WebUi.Services
{
    public class IFilterDescriptorJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only the interface type itself matches, so concrete descriptor types are serialized
            // normally and the serializer does not loop back into this converter.
            return objectType == typeof(IFilterDescriptor);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var loadedObject = JObject.Load(reader);   
            // Either casing of the key marks a composite, e.g. {"LogicalOperator": ...}; any
            // object without that key becomes a plain FilterDescriptor.
            if (loadedObject.ContainsKey("logicalOperator") || loadedObject.ContainsKey("LogicalOperator"))
            {
                return loadedObject.ToObject<CompositeFilterDescriptor>(serializer);
            }
            else
            {
                return loadedObject.ToObject<FilterDescriptor>(serializer);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Both branches pass the concrete object back to the serializer, which writes it
            // according to its runtime type.
            if(value is CompositeFilterDescriptor)
            {
                serializer.Serialize(writer, value);
            }
            else if(value is FilterDescriptor)
            {
                serializer.Serialize(writer, value);
            }
        }
    }
}
