// Stand-in for the outside library AlbeLix, which can't be had: JSON files through Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;

namespace AlbeLix.Helper
{
    public static class SerializationHelper
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static void JsonSerializeToFile(object data, string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(data, _settings));
        }

        public static T JsonDeserializeFromFile<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), _settings);
        }
    }
}
