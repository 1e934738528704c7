/*
 * Turns JSON text into an object of the given type using Newtonsoft.Json's JsonConvert.
 */
using Newtonsoft.Json;

namespace Elrotix.API.QH360.SDK.Common
{
    /// <summary>
    /// Json序列化类
    /// </summary>
    internal class Json
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
