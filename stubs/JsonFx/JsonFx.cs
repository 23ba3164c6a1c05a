// Stand-in of JsonFx (JsonFx.Json, and the copy bundled with A* Pathfinding as
// Pathfinding.Serialization.JsonFx): JsonReader/JsonWriter handing the work on to Newtonsoft.Json.
// As JsonFx does, it writes public fields and properties with enums by name, and reads untyped values
// as Dictionary<string, object>, object[] and plain numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public static class JsonReader
	{
		public static T Deserialize<T>(string value) { return JsonFxShared.Deserialize<T>(value); }
		public static object Deserialize(string value, Type type) { return JsonFxShared.Deserialize(value, type); }
	}

	public static class JsonWriter
	{
		public static string Serialize(object value) { return JsonFxShared.Serialize(value); }
	}

	static class JsonFxShared
	{
		static readonly JsonSerializerSettings sSettings = new JsonSerializerSettings
		{
			Converters = { new StringEnumConverter(), new PlainObjectConverter() },
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		internal static T Deserialize<T>(string value) { return (T)Deserialize(value, typeof(T)); }

		internal static object Deserialize(string value, Type type)
		{
			if (string.IsNullOrEmpty(value))
				return null;
			return JsonConvert.DeserializeObject(value, type, sSettings);
		}

		internal static string Serialize(object value) { return JsonConvert.SerializeObject(value, sSettings); }

		/// Reads values typed object as JsonFx does: objects, arrays and plain numbers, not JTokens.
		class PlainObjectConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return objectType == typeof(object); }
			public override bool CanWrite { get { return false; } }

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return Plain(JToken.Load(reader));
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

			static object Plain(JToken token)
			{
				switch (token.Type)
				{
					case JTokenType.Object:
						return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
					case JTokenType.Array:
						return token.Select(Plain).ToArray();
					case JTokenType.Integer:
						long l = (long)token;
						return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
					case JTokenType.Null:
					case JTokenType.Undefined:
						return null;
					default:
						return ((JValue)token).Value;
				}
			}
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	public static class JsonReader
	{
		public static T Deserialize<T>(string value) { return global::JsonFx.Json.JsonReader.Deserialize<T>(value); }
	}

	public static class JsonWriter
	{
		public static string Serialize(object value) { return global::JsonFx.Json.JsonWriter.Serialize(value); }
	}
}
