// Stand-in for Xam.Plugins.Settings (Refractored.Xam.Settings): CrossSettings.Current and the two
// ISettings calls the app makes. Values persist as JSON in settings.json in the app data folder
// (Environment.SpecialFolder.Personal, created if missing), read and written on each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Refractored.Xam.Settings.Abstractions
{
	public interface ISettings
	{
		/// <summary>The value stored under key, or defaultValue when there is none.</summary>
		T GetValueOrDefault<T>(string key, T defaultValue = default(T));

		/// <summary>Stores value under key, replacing any earlier value; true when it changed.</summary>
		bool AddOrUpdateValue<T>(string key, T value);
	}
}

namespace Refractored.Xam.Settings
{
	using global::Refractored.Xam.Settings.Abstractions;

	public static class CrossSettings
	{
		static readonly ISettings current = new FileSettings();

		public static ISettings Current
		{
			get { return current; }
		}
	}

	/// <summary>All values are kept in one JSON object, each under its key.</summary>
	internal class FileSettings : ISettings
	{
		readonly object gate = new object();

		static string FilePath
		{
			get
			{
				// Create: on Linux, .NET maps Personal to $HOME/Documents and answers "" while it is missing.
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
				return Path.Combine(folder, "settings.json");
			}
		}

		public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
		{
			lock (gate)
			{
				JsonElement stored;
				if (Load().TryGetValue(key, out stored))
					return stored.Deserialize<T>();
				return defaultValue;
			}
		}

		public bool AddOrUpdateValue<T>(string key, T value)
		{
			lock (gate)
			{
				var values = Load();
				JsonElement element = JsonSerializer.SerializeToElement(value);
				JsonElement old;
				if (values.TryGetValue(key, out old) && old.GetRawText() == element.GetRawText())
					return false;
				values[key] = element;
				File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
				return true;
			}
		}

		static Dictionary<string, JsonElement> Load()
		{
			string path = FilePath;
			if (!File.Exists(path))
				return new Dictionary<string, JsonElement>();
			return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
				?? new Dictionary<string, JsonElement>();
		}
	}
}
