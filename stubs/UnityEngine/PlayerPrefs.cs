// Stand-in for UnityEngine.PlayerPrefs: key/value pairs kept in memory and written through to
// PlayerPrefs.txt under Application.persistentDataPath (one "type<TAB>key<TAB>value" line each).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Keeps preferences in a dictionary, loaded from the file on first use or whenever
	/// Application.persistentDataPath changes. Every SetInt, SetFloat, SetString, DeleteKey and
	/// DeleteAll rewrites the whole file at once, unlike Unity, which writes to disk only on Save
	/// or when the application quits.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values_;
		private static string loadedFrom_;

		public static int GetInt(string key, int defaultValue = 0) { return get(key) is int v ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return get(key) is float v ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return get(key) is string v ? v : defaultValue; }
		public static void SetInt(string key, int value) { set(key, value); }
		public static void SetFloat(string key, float value) { set(key, value); }
		public static void SetString(string key, string value) { set(key, value); }

		public static bool HasKey(string key)
		{
			return prefs().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			prefs().Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			prefs().Clear();
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in prefs())
			{
				string type = kv.Value is int ? "i" : (kv.Value is float ? "f" : "s");
				string value = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(escape(kv.Key)).Append('\t').Append(escape(value)).Append('\n');
			}
			File.WriteAllText(file(), sb.ToString(), new UTF8Encoding(false));
		}

		internal static void clear()
		{
			values_ = null;
		}

		private static object get(string key)
		{
			object v;
			return prefs().TryGetValue(key, out v) ? v : null;
		}

		private static void set(string key, object value)
		{
			prefs()[key] = value;
			Save();
		}

		private static string file()
		{
			return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
		}

		private static Dictionary<string, object> prefs()
		{
			string path = file();
			if (values_ == null || loadedFrom_ != path)
			{
				values_ = new Dictionary<string, object>();
				loadedFrom_ = path;
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
					{
						string[] f = line.Split('\t');
						if (f.Length == 3)
						{
							string v = unescape(f[2]);
							values_[unescape(f[1])] = f[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
								: (f[0] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v);
						}
					}
				}
			}
			return values_;
		}

		private static string escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; ++i)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : (c == 'n' ? '\n' : (c == 'r' ? '\r' : c));
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
