using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// General helpers: colours, enums, number parsing, screen and camera measures, copying data objects.
/// </summary>
public static class Utils
{
	// Deep copies go through JSON: runtime types of members are kept ($type where they differ from the
	// declared type), lists are replaced rather than appended to, and computed properties that point back
	// at themselves (Vector2.normalized...) are skipped.
	private static readonly JsonSerializerSettings mCopySettings = new JsonSerializerSettings
	{
		TypeNameHandling = TypeNameHandling.Auto,
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
	};

	private static readonly JsonSerializerSettings mFormatSettings = new JsonSerializerSettings
	{
		Formatting = Formatting.Indented,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		Converters = { new StringEnumConverter() },
	};

	#region Colors
	/// <summary>
	/// Colour from 0-255 channel values, as Photoshop shows them. Opaque.
	/// </summary>
	public static Color PSDColor(int r, int g, int b)
	{
		return PSDColor(r, g, b, 255);
	}

	/// <summary>
	/// Colour from 0-255 channel values, as Photoshop shows them, alpha 0-255 too.
	/// </summary>
	public static Color PSDColor(int r, int g, int b, int a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// Colour from "RRGGBB" or "RRGGBBAA", with or without a leading '#'. White (no tint) when the string is empty or not a colour.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		if (string.IsNullOrEmpty(hex))
		{
			return Color.white;
		}

		hex = hex.Trim().TrimStart('#');
		uint value;
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return Color.white;
		}

		if (hex.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}

		return PSDColor((int)(value >> 24) & 0xFF, (int)(value >> 16) & 0xFF, (int)(value >> 8) & 0xFF, (int)value & 0xFF);
	}
	#endregion

	#region Enums
	/// <summary>
	/// The enum value of that name; the enum's zero value (its "None") when the string names none of them.
	/// Names only: a number (a digit in a phrase...) is not a name.
	/// </summary>
	public static T ParseEnum<T>(string value, bool ignoreCase) where T : struct, Enum
	{
		if (string.IsNullOrEmpty(value))
		{
			return default(T);
		}

		StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
		string name = Enum.GetNames(typeof(T)).FirstOrDefault(n => string.Equals(n, value.Trim(), comparison));
		return name != null ? (T)Enum.Parse(typeof(T), name) : default(T);
	}

	/// <summary>
	/// Every value of the enum, in declaration order.
	/// </summary>
	public static T[] GetEnumArray<T>() where T : struct, Enum
	{
		return (T[])Enum.GetValues(typeof(T));
	}

	/// <summary>
	/// Every value of the enum, in declaration order.
	/// </summary>
	public static IEnumerable<T> GetEnumValues<T>() where T : struct, Enum
	{
		return GetEnumArray<T>();
	}

	/// <summary>
	/// The names of the values of the enum type of that name (as set in the inspector); empty when there is no such enum.
	/// </summary>
	public static string[] GetEnumStringValues(string enumName)
	{
		if (string.IsNullOrEmpty(enumName))
		{
			return new string[0];
		}

		Type type = Type.GetType(enumName);
		if (type == null)
		{
			type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(enumName)).FirstOrDefault(t => t != null);
		}
		if (type == null || !type.IsEnum)
		{
			Debug.LogWarning("Utils.GetEnumStringValues: no enum named " + enumName);
			return new string[0];
		}
		return Enum.GetNames(type);
	}
	#endregion

	#region Numbers and strings
	/// <summary>
	/// True when the string is a whole number.
	/// </summary>
	public static bool IsThisAnInt(string s)
	{
		int value;
		return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
	}

	/// <summary>
	/// The whole number in the string, or defaultValue when it holds none.
	/// </summary>
	public static int StringToInt(string s, int defaultValue = 0)
	{
		int value;
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// A countdown as "hh:mm:ss", the hours counting whole days too. Negative spans read as zero.
	/// </summary>
	public static string GetTimeSpanAsString(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		int hours = span.Days * 24 + span.Hours;
		return hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2");
	}
	#endregion

	#region Screen and cameras
	/// <summary>
	/// Screen width over height (below 1 in portrait).
	/// </summary>
	public static float ScreenRatio()
	{
		return (float)Screen.width / Screen.height;
	}

	/// <summary>
	/// World position of the top right corner of the named camera's view ("Game", "UI"...).
	/// </summary>
	public static Vector3 WorldTopRight(string cameraName)
	{
		return ViewportToWorld(cameraName, new Vector3(1f, 1f, 0f));
	}

	/// <summary>
	/// World position of the bottom left corner of the named camera's view.
	/// </summary>
	public static Vector3 WorldBottomLeft(string cameraName)
	{
		return ViewportToWorld(cameraName, new Vector3(0f, 0f, 0f));
	}

	/// <summary>
	/// Width of the named camera's view, in world units.
	/// </summary>
	public static float WorldWidth(string cameraName)
	{
		return WorldTopRight(cameraName).x - WorldBottomLeft(cameraName).x;
	}

	/// <summary>
	/// Height of the named camera's view, in world units.
	/// </summary>
	public static float WorldHeight(string cameraName)
	{
		return WorldTopRight(cameraName).y - WorldBottomLeft(cameraName).y;
	}

	/// <summary>
	/// Snaps a swipe or move to the nearest of the four directions: (+1 or -1, 0) or (0, +1 or -1); zero stays zero.
	/// </summary>
	public static Vector2 GetNormalizedDirectionFromVector(Vector2 v)
	{
		if (v.x == 0f && v.y == 0f)
		{
			return Vector2.zero;
		}
		if (Mathf.Abs(v.x) >= Mathf.Abs(v.y))
		{
			return new Vector2(v.x > 0f ? 1f : -1f, 0f);
		}
		return new Vector2(0f, v.y > 0f ? 1f : -1f);
	}

	// The scene's cameras are named after their role, the names CameraManager keys them by.
	private static Vector3 ViewportToWorld(string cameraName, Vector3 viewport)
	{
		foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
		{
			if (cam.gameObject.name == cameraName)
			{
				return cam.ViewportToWorldPoint(viewport);
			}
		}
		Debug.LogWarning("Utils: there is no camera named " + cameraName);
		return Vector3.zero;
	}
	#endregion

	#region Serialization
	/// <summary>
	/// A deep copy of a data object, made by writing it to JSON and reading it back.
	/// </summary>
	public static T CopySerializableObject<T>(T source)
	{
		if (source == null)
		{
			return default(T);
		}
		string json = JsonConvert.SerializeObject(source, typeof(T), mCopySettings);
		return JsonConvert.DeserializeObject<T>(json, mCopySettings);
	}

	/// <summary>
	/// A data object as indented JSON, enums by name, for reading on screen.
	/// </summary>
	public static string FormatSerializableObject(object obj)
	{
		return JsonConvert.SerializeObject(obj, mFormatSettings);
	}
	#endregion
}
