// Stand-in for the ConvertJson helper of an outside utility library that is not available here:
// it hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace UtilityLibrary
{
    public static class ConvertJson
    {
        /// <summary>
        /// Reads an object from its JSON text; empty text gives null.
        /// </summary>
        public static T JsonDecode<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Writes the object's public properties and fields as JSON text.
        /// </summary>
        public static string ConvertToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
