// Stand-in for LitJson as bundled with the AWS SDK for Unity (ThirdParty.Json.LitJson): hands on to System.Text.Json,
// mapping public fields and properties by their exact names, as LitJson does.
using System.Text.Encodings.Web;
using System.Text.Json;

namespace ThirdParty.Json.LitJson
{
    public static class JsonMapper
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, options);
        }

        public static T ToObject<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
