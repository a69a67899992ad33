/*
 * Thin wrappers over Newtonsoft.Json default settings, so text from ModelToString reads back
 * through StringToModel.
 */
using Newtonsoft.Json;

namespace MeldaVel.Common
{
    /// <summary>
    /// 模型与 JSON 字符串互转
    /// </summary>
    public static class JsonClass
    {
        public static string ModelToString<T>(T model)
        {
            return JsonConvert.SerializeObject(model);
        }

        public static T StringToModel<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
