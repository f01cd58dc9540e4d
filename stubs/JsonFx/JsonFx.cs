// Stand-in for the JsonFx library (Pathfinding.Serialization.JsonFx): JsonReader/JsonWriter, handing on to LitJson.
using LitJson;

namespace Pathfinding.Serialization.JsonFx
{
    public static class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonMapper.ToObject<T>(value);
        }
    }

    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonMapper.ToJson(value);
        }
    }
}
