// Stand-in for the BepInEx plug-in loader: the plugin attribute, the plugin base class, its log
// and its config file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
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
        /// <summary>
        /// The config file is the loader's config folder's "GUID.cfg"; the folder is BepInEx/config
        /// under the game's folder, and here the running program's folder.
        /// </summary>
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(AppContext.BaseDirectory, metadata.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// Writes to the console, where the user reads the loader's log.
    /// </summary>
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogWarning(object data) => Console.WriteLine("[Warning:" + sourceName + "] " + data);

        public void LogError(object data) => Console.WriteLine("[Error  :" + sourceName + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// One plugin's settings, read from its file as "[section]" lines followed by "key = value"
    /// lines; lines starting with "#" are comments.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
            {
                return;
            }
            Dictionary<string, string> section = Section("");
            foreach (string line in File.ReadAllLines(configPath).Select(line => line.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = Section(line.Substring(1, line.Length - 2).Trim());
                }
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int equals = line.IndexOf('=');
                    section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// Reads the setting from the file; a setting the file lacks is written to it with its
        /// default value.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            Dictionary<string, string> entriesOfSection = Section(section);
            if (!entriesOfSection.TryGetValue(key, out string text))
            {
                text = defaultValue is bool flag ? (flag ? "true" : "false") : Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
                entriesOfSection[key] = text;
                File.WriteAllLines(ConfigFilePath, sections.Where(entries => entries.Value.Count > 0)
                    .SelectMany(entries => new[] { "[" + entries.Key + "]" }.Concat(entries.Value.Select(entry => entry.Key + " = " + entry.Value)).Concat(new[] { "" })));
            }
            return new ConfigEntry<T>((T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
        }

        private Dictionary<string, string> Section(string name)
        {
            if (!sections.TryGetValue(name, out Dictionary<string, string> section))
            {
                sections[name] = section = new Dictionary<string, string>();
            }
            return section;
        }
    }

    public sealed class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
