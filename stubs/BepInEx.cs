// Stand-in for the plugin loader (BepInEx): the plugin attributes and the config file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The name and version are dropped here, while BepInEx's attribute keeps them as Name and
        /// Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) {
            GUID = guid;
        }

        public string GUID { get; }
    }

    public class BepInDependency : Attribute
    {
        /// <summary>
        /// The GUID is dropped here, while BepInEx's attribute keeps it as DependencyGUID.
        /// </summary>
        public BepInDependency(string guid) {
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        // BepInEx/config/<the plugin's GUID>.cfg, under the current folder.
        protected ConfigFile Config { get; }

        protected BaseUnityPlugin() {
            Config = new ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value) {
            Value = value;
        }

        /// <summary>
        /// Value is read-only here, while BepInEx's ConfigEntry lets Value be set.
        /// </summary>
        public T Value { get; }
    }

    public class ConfigFile
    {
        private readonly string path;

        internal ConfigFile(string path) {
            this.path = path;
        }

        // The value under [section] as "key = value"; where it lacks, this writes the default there.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
            var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            var header = lines.FindIndex(line => line.Trim() == "[" + section + "]");
            for (var i = header + 1; header >= 0 && i < lines.Count && !lines[i].Trim().StartsWith("["); i++) {
                var parts = lines[i].Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0].Trim() == key)
                    return new ConfigEntry<T>((T)Convert.ChangeType(parts[1].Trim(), typeof(T)));
            }
            if (header < 0) {
                lines.Add("[" + section + "]");
                header = lines.Count - 1;
            }
            lines.InsertRange(header + 1, new[] { "## " + description, key + " = " + defaultValue, "" });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return new ConfigEntry<T>(defaultValue);
        }
    }
}
