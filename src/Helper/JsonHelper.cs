/*
 * Reads and writes single values in a JSON text addressed by a Json.NET SelectToken path. The
 * setters parse the text, change one token and return the whole document reserialized as compact
 * JSON. The getters return null when the text or token is absent.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace TorroVia.Core.Helper
{
    public static class JsonHelper
    {
        /// <summary>
        /// Returns the input unchanged when it is blank or when any step throws, such as invalid
        /// JSON, so a caller cannot tell a failed write from a no-op.
        /// </summary>
        public static string SetBoolValueInJson(string json, string settingPath, bool newValue)
        {
            if (string.IsNullOrWhiteSpace(json))
                return json;
            try
            {
                var jObject = JObject.Parse(json);
                var setting = jObject.SelectToken(settingPath);
                if (setting == null)
                {
                    // The path does not exist yet, so it is built part by part from the
                    // dot-separated names, adding an empty object for each missing part; "a.b" on
                    // "{}" becomes {"a":{"b":true}}.
                    dynamic temp = jObject;
                    var settingPathParts = settingPath.Split('.');
                    foreach (var settingPathPart in settingPathParts)
                    {
                        if (temp[settingPathPart] == null)
                            temp.Add(new JProperty(settingPathPart, new JObject()));
                        temp = temp[settingPathPart];
                    }
                    // The last part was created or found as a token and is now replaced by the
                    // value itself.
                    temp.Replace(newValue);
                }
                else
                    setting.Replace(newValue);
                return JsonConvert.SerializeObject(jObject, Formatting.None);
            }
            catch
            {
                return json;
            }
        }


        /// <summary>
        /// Works the same way as SetBoolValueInJson but stores an integer.
        /// </summary>
        public static string SetIntValueInJson(string json, string settingPath, int newValue)
        {
            if (string.IsNullOrWhiteSpace(json))
                return json;
            try
            {
                var jObject = JObject.Parse(json);
                var setting = jObject.SelectToken(settingPath);
                if (setting == null)
                {
                    dynamic temp = jObject;
                    var settingPathParts = settingPath.Split('.');
                    foreach (var settingPathPart in settingPathParts)
                    {
                        if (temp[settingPathPart] == null)
                            temp.Add(new JProperty(settingPathPart, new JObject()));
                        temp = temp[settingPathPart];
                    }
                    temp.Replace(newValue);
                }
                else
                    setting.Replace(newValue);
                return JsonConvert.SerializeObject(jObject, Formatting.None);
            }
            catch
            {
                return json;
            }
        }

        /// <summary>
        /// Unlike the setters there is no try block, so invalid JSON and values that cannot convert
        /// to T throw to the caller.
        /// </summary>
        public static T? GetValuefromJson<T>(string json, string settingPath) where T : struct
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;
            var jObject = JObject.Parse(json);
            var setting = jObject.SelectToken(settingPath);
            if (setting == null)
                return null;
            return setting.Value<T>();
        }

        /// <summary>
        /// An object or array token is returned as its JSON text, and a scalar is returned as its
        /// string value.
        /// </summary>
        public static string GetStringValuefromJson(string json, string settingPath)
        {
            if (string.IsNullOrWhiteSpace(json) || string.IsNullOrWhiteSpace(settingPath))
                return null;
            var jObject = JObject.Parse(json);
            var setting = jObject.SelectToken(settingPath);
            if (setting != null && setting.Children().Count() > 0)
                return setting.ToString();
            if (setting == null)
                return null;
            return setting.Value<string>();
        }
    }
}
