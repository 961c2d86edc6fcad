// Stand-in for the parts of the BepInEx mod loader that the plug-in uses; BepInEx can't be had
// here. A plug-in's settings are read from BepInEx/config/<GUID>.cfg under the working folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public string Version { get; } = Version;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin() =>
            Config = new(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));

        public Configuration.ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        // The file's values by "[Section]Key".
        private readonly Dictionary<string, string> _values = [];

        public ConfigFile(string path)
        {
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : [])
            {
                var trimmed = line.Trim();
                var equals = trimmed.IndexOf('=');
                if (trimmed.StartsWith("["))
                {
                    section = trimmed;
                }
                else if (equals > 0 && !trimmed.StartsWith("#"))
                {
                    _values[section + trimmed.Substring(0, equals).Trim()] = trimmed.Substring(equals + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Unlike BepInEx, this stub never writes the file. It makes a new entry on each call
        /// rather than returning the one already bound to that key. It also throws on a value it
        /// cannot parse, where BepInEx logs a warning and keeps the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T>(configDescription) { Value = defaultValue };
            if (_values.TryGetValue("[" + section + "]" + key, out var text))
            {
                entry.Value = typeof(T).IsEnum
                    ? (T)Enum.Parse(typeof(T), text, true)
                    : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }

            return entry;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description, null));
    }

    public sealed class ConfigEntry<T>(ConfigDescription description)
    {
        private T _value;

        // Clamped to the acceptable values when set, so it is within them when read.
        public T Value
        {
            get => _value;
            set => _value = description.AcceptableValues is AcceptableValueRange<T> range ? range.Clamp(value) : value;
        }
    }

    public sealed class ConfigDescription(string description, object acceptableValues)
    {
        public string Description { get; } = description;
        public object AcceptableValues { get; } = acceptableValues;
    }

    public sealed class AcceptableValueRange<T>(T minValue, T maxValue)
    {
        public T Clamp(T value) =>
            Comparer<T>.Default.Compare(value, minValue) < 0 ? minValue
            : Comparer<T>.Default.Compare(value, maxValue) > 0 ? maxValue : value;
    }
}
