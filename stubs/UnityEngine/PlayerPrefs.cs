// Stand-in for the Unity engine's PlayerPrefs: kept in a text file, named by the environment
// variable PLAYER_PREFS (default: .checkers-playerprefs in the home folder), loaded at first use
// and written on Save. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string File
		{
			get
			{
				return Environment.GetEnvironmentVariable("PLAYER_PREFS") ??
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".checkers-playerprefs");
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (System.IO.File.Exists(File))
					foreach (string line in System.IO.File.ReadAllLines(File))
					{
						// Each line is "s key=value" or "i key=value".
						int eq = line.IndexOf('=');
						if (line.Length < 2 || eq < 0) continue;
						string key = line.Substring(2, eq - 2), value = line.Substring(eq + 1);
						values[key] = line[0] == 'i' ? (object)int.Parse(value) : value;
					}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
		public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			System.IO.File.WriteAllLines(File, Values.Select(p => (p.Value is int ? "i " : "s ") + p.Key + "=" + p.Value));
		}
	}
}
