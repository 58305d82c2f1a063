/*
 * Converts objects to and from JSON with Newtonsoft.Json, with indented output and an
 * IFilterDescriptorJsonConverter added to every call. Each method catches only JsonException: it
 * logs the error and returns null, or default(T) for the generic Deserialize. Callers must treat
 * that result as a failure. Other exceptions propagate to the caller.
 */
using ISerializer = Fiddler.WebUi.Services.Interfaces.ISerializer;
using logger = Microsoft.Extensions.Logging.ILogger<Fiddler.WebUi.Services.Serialization.JsonSerializer>;
using System;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Services.Serialization
{
    internal class JsonSerializer : ISerializer
    {
        private readonly logger logger;

        public JsonSerializer(logger logger)
        {
            this.logger = logger;
        }

        public string Serialize<T>(T data)
        {
            string result;

            try
            {
                result = JsonConvert.SerializeObject(
                    data,
                    Newtonsoft.Json.Formatting.Indented,
                    new IFilterDescriptorJsonConverter());
            }
            catch (JsonException ex)
            {
                logger.LogError(ex, ex.Message);
                return null;
            }

            return result;
        }

        public string Serialize(object data, Type type)
        {
            string result;

            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new IFilterDescriptorJsonConverter());
                // This overload carries the converter in a settings object and also passes the
                // caller's type to Newtonsoft as the declared type of data.
                result = JsonConvert.SerializeObject(data, type, Newtonsoft.Json.Formatting.Indented, settings);
            }
            catch (JsonException ex)
            {
                logger.LogError(ex, ex.Message);
                return null;
            }

            return result;
        }

        public T Deserialize<T>(string str)
        {
            T result;

            try
            {
                result = JsonConvert.DeserializeObject<T>(str, new IFilterDescriptorJsonConverter());
            }
            catch (JsonException ex)
            {
                logger.LogError(ex, ex.Message);
                // For a value type T the failure result cannot be told apart from a real default
                // value, for example 0 for int.
                return default(T);
            }

            return result;
        }

        public object Deserialize(string data, Type type)
        {
            object result;

            try
            {
                result = JsonConvert.DeserializeObject(data, type, new IFilterDescriptorJsonConverter());
            }
            catch (JsonException ex)
            {
                logger.LogError(ex, ex.Message);
                return null;
            }

            return result;
        }
    }
}
