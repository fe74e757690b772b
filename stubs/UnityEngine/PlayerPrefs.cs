// Stand-in for UnityEngine (the Unity engine): PlayerPrefs, kept in PlayerPrefs.json in Application.persistentDataPath
// as {"int": {...}, "string": {...}}; loaded on first use, written on Save() and at Application.Quit().
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					var file = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(FilePath));
					foreach (var section in file)
						foreach (var kv in section.Value)
							s_values[kv.Key] = section.Key == "int" ? kv.Value.GetInt32() : (object)kv.Value.GetString();
				}
				return s_values;
			}
		}

		internal static void Forget()
		{
			s_values = null;
			Application.Forget();
		}

		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetString(string key, string value) => Values[key] = value ?? "";
		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static void DeleteAll() => Values.Clear();

		public static void Save()
		{
			if (s_values == null) return;
			var file = new Dictionary<string, Dictionary<string, object>>
			{
				["int"] = new Dictionary<string, object>(),
				["string"] = new Dictionary<string, object>(),
			};
			foreach (var kv in s_values)
				file[kv.Value is int ? "int" : "string"][kv.Key] = kv.Value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}
	}
}
