using Newtonsoft.Json;
using System;

namespace SYNOLIO.Mobile.Entity.Util
{
    /// <summary>
    /// JSON Serialization
    /// </summary>
    public static class JsonSerialization
    {
        /// <summary>
        /// To the json string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inObject">The object to convert.</param>
        /// <returns>JSON string</returns>
        public static string ToJsonString<T>(this T inObject)
        {
            // Null properties are left out of the output, so a receiver sees them as absent rather
            // than as explicit nulls.
            return JsonConvert.SerializeObject(inObject, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Froms the json.
        /// </summary>
        /// <typeparam name="T">Command Type</typeparam>
        /// <param name="inObject">The object.</param>
        /// <returns>Deserialize object</returns>
        public static T FromJson<T>(this string inObject)
        {
            // On reading, a JSON null leaves the target property at its constructor default
            // instead of overwriting it with null.
            return JsonConvert.DeserializeObject<T>(inObject, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
