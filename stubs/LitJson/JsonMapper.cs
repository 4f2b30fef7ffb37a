// Stand-in for LitJson's JsonMapper: hands the writing on to System.Text.Json (LitJson is not served on NuGet here).
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace LitJson;

public static class JsonMapper
{
    private static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { RenameElements } }
    };

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), sOptions);

    // Members carrying [JsonElement(Name = ...)] are written under that name.
    private static void RenameElements(JsonTypeInfo typeInfo)
    {
        foreach (JsonPropertyInfo property in typeInfo.Properties)
        {
            object[] attributes = property.AttributeProvider?.GetCustomAttributes(typeof(JsonElementAttribute), true);
            if (attributes?.FirstOrDefault() is JsonElementAttribute { Name: string name })
            {
                property.Name = name;
            }
        }
    }
}
