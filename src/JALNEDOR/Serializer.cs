using System.Text.Json;

namespace JALNEDOR
{
    /// <summary>
    /// Objects to and from their JSON text.
    /// </summary>
    public static class Serializer
    {
        public static string ObjectToStringSerialize<T>(T obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        public static T Deserialize<T>(string text)
        {
            return JsonSerializer.Deserialize<T>(text);
        }
    }
}
