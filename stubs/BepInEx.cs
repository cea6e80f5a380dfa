// Stand-in for BepInEx 6 (IL2CPP): the plug-in attribute; BasePlugin, whose Log and Config are made
// from that attribute as the loader makes them; a config file kept as text at
// BepInEx/config/<guid>.cfg under the current folder; a log that prints to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Log = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
        public ManualLogSource Log { get; }
        public ConfigFile Config { get; }
        public abstract void Load();
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        readonly string _source;
        public ManualLogSource(string sourceName) { _source = sourceName; }
        public void LogInfo(object data) { Console.WriteLine("[Info   :" + _source + "] " + data); }
        public void LogWarning(object data) { Console.WriteLine("[Warning:" + _source + "] " + data); }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Sections "[name]", each entry "key = value" under its "## description". A bound key takes the
    /// file's value when the file has one (enums by name); the file is written again at every bind
    /// and every change of a value.
    /// </summary>
    public sealed class ConfigFile
    {
        readonly string _path;
        readonly Dictionary<string, string> _stored = new Dictionary<string, string>();
        readonly List<(string Section, string Key, string Description, Func<object> Value)> _entries = new List<(string, string, string, Func<object>)>();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (var raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (eq > 0 && !line.StartsWith("#")) _stored[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            T value = defaultValue;
            if (_stored.TryGetValue(section + "\n" + key, out string text))
            {
                // A value that doesn't parse leaves the default, as the loader does.
                try { value = (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), text, true) : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)); }
                catch (Exception) { }
            }
            var entry = new ConfigEntry<T>(this, value);
            _entries.Add((section, key, description, () => entry.Value));
            Save();
            return entry;
        }

        internal void Save()
        {
            var sb = new StringBuilder();
            foreach (var group in _entries.GroupBy(e => e.Section))
            {
                sb.Append('[').Append(group.Key).Append("]\n");
                foreach (var e in group)
                    sb.Append("\n## ").Append(e.Description).Append('\n').Append(e.Key).Append(" = ").Append(Convert.ToString(e.Value(), CultureInfo.InvariantCulture)).Append('\n');
                sb.Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, sb.ToString());
        }
    }

    public sealed class ConfigEntry<T>
    {
        readonly ConfigFile _file;
        T _value;
        internal ConfigEntry(ConfigFile file, T value) { _file = file; _value = value; }
        public T Value { get { return _value; } set { _value = value; _file.Save(); } }
    }
}
