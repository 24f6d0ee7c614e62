// Stand-in for Unity's PlayerPrefs (a JSON file), Application, SystemInfo, Debug and audio (state only, no sound).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Settable (tests point it elsewhere); the values are reloaded when it changes.
		public static string FilePath = Path.Combine(Path.GetTempPath(), "poker-playerprefs.json");
		static Dictionary<string, string> s_values;
		static string s_loadedFrom;

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null || s_loadedFrom != FilePath)
				{
					s_loadedFrom = FilePath;
					s_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return s_values;
			}
		}

		/// <summary>
		/// Each SetInt rewrites the whole file at once, while Unity keeps changes in memory until
		/// Save or a normal quit.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
		public static int GetInt(string key) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : 0; }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public static class Application
	{
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) { OpenedUrls.Add(url); Console.WriteLine("OpenURL: " + url); }
		/// <summary>
		/// This only records the request, whereas Unity's Quit ends the player (and is ignored in
		/// the Editor).
		/// </summary>
		public static void Quit() { QuitRequested = true; }
	}

	public static class SystemInfo
	{
		// Stable per machine and user; tests may set another device.
		public static string deviceUniqueIdentifier { get; set; } = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public static class Debug
	{
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception exception) { Engine.Errors.Add(exception); Console.Error.WriteLine(exception); }
	}

	public sealed class AudioClip : Object
	{
		AudioClip() { }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { AudioClip c = new AudioClip(); c.name = name; return c; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}
}
