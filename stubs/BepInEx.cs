// Stand-in for BepInEx, the plugin loader: the plugin attribute, its logger and its config file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
	public class BepInPlugin : Attribute
	{
		/// <summary>
		/// The version argument is dropped here, while BepInEx keeps it as the plugin's Version
		/// property.
		/// </summary>
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
		}

		public string GUID { get; }
		public string Name { get; }
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			var info = GetType().GetCustomAttribute<BepInPlugin>();
			Logger = new ManualLogSource(info.Name);
			Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
		}

		protected ManualLogSource Logger { get; }

		public ConfigFile Config { get; }
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		readonly string sourceName;

		public ManualLogSource(string sourceName) => this.sourceName = sourceName;

		public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");

		public void LogError(object data) => Console.WriteLine($"[Error  :{sourceName}] {data}");
	}
}

namespace BepInEx.Configuration
{
	public class ConfigFile
	{
		readonly string path;

		public ConfigFile(string path) => this.path = path;

		/// <summary>
		/// The description is ignored here; BepInEx writes it into the file as a comment above the
		/// setting.
		/// </summary>
		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
			var start = lines.FindIndex(l => l.Trim() == $"[{section}]");
			for (var i = start + 1; start >= 0 && i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
			{
				var pair = lines[i].Split(new[] { '=' }, 2);
				if (pair.Length == 2 && pair[0].Trim() == key)
					return new ConfigEntry<T> { Value = (T)Convert.ChangeType(pair[1].Trim(), typeof(T)) };
			}
			var setting = $"{key} = {(defaultValue is bool ? defaultValue.ToString().ToLowerInvariant() : defaultValue.ToString())}";
			if (start >= 0)
				lines.Insert(start + 1, setting);
			else
				lines.AddRange(new[] { $"[{section}]", setting, "" });
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
			return new ConfigEntry<T> { Value = defaultValue };
		}
	}

	public class ConfigEntry<T>
	{
		public T Value { get; set; }
	}
}
