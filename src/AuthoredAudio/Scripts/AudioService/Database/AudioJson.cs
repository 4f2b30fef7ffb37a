/*
 * Read combines the filename with Application.streamingAssetsPath and deserializes the whole file
 * with sOptions. CreateOptions builds those options once. It adds a resolver modifier that lets
 * private setters be filled, and it also reads public fields. It registers converters for
 * WwiseShortID and AudioTagCollection, so these convert wherever they appear in any database type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace Carbon.Audio.Unity
{
    /// <summary>
    /// Reads the audio databases in StreamingAssets. Short IDs are written as names (hashed as Wwise does),
    /// tag collections as { "Key": "Value" } objects, and private setters are filled.
    /// </summary>
    public static class AudioJson
    {
        /// <summary>
        /// Built once and shared by every Read; System.Text.Json caches type metadata per options
        /// instance, so reuse avoids rebuilding it.
        /// </summary>
        private static readonly JsonSerializerOptions sOptions = CreateOptions();

        public static T Read<T>(string filename)
        {
            var path = System.IO.Path.Combine(Application.streamingAssetsPath, filename);
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), sOptions);
        }

        private static JsonSerializerOptions CreateOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FillPrivateSetters);
            var options = new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = resolver };
            options.Converters.Add(new ShortIDConverter());
            options.Converters.Add(new TagsConverter());
            return options;
        }

        private static void FillPrivateSetters(JsonTypeInfo typeInfo)
        {
            foreach (var property in typeInfo.Properties)
            {
                // The default resolver leaves Set null for a non-public setter. AttributeProvider
                // is a PropertyInfo only for properties, so fields are skipped. SetMethod also
                // returns a private setter.
                if (property.Set == null && property.AttributeProvider is PropertyInfo info && info.SetMethod != null)
                {
                    // Goes through reflection on every assignment, which is slower than the
                    // setters the serializer builds itself.
                    property.Set = (target, value) => info.SetValue(target, value);
                }
            }
        }

        private class ShortIDConverter : JsonConverter<WwiseShortID>
        {
            public override WwiseShortID Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
                reader.TokenType == JsonTokenType.Number ? new WwiseShortID(reader.GetUInt32()) : new WwiseShortID(reader.GetString());

            public override void Write(Utf8JsonWriter writer, WwiseShortID value, JsonSerializerOptions options) =>
                writer.WriteNumberValue(value.ID);
        }

        private class TagsConverter : JsonConverter<AudioTagCollection>
        {
            public override AudioTagCollection Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                var tags = new AudioTagCollection();
                // Both names are hashed; if two keys hash to the same ID, Push lets the later pair
                // replace the earlier one.
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(ref reader, options))
                {
                    tags.Push(new WwiseShortID(pair.Key), new WwiseShortID(pair.Value));
                }

                return tags;
            }

            public override void Write(Utf8JsonWriter writer, AudioTagCollection value, JsonSerializerOptions options) =>
                throw new NotSupportedException("The audio databases are read only.");
        }
    }
}
