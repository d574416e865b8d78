// Stand-in for the BepInEx plug-in loader: only the members that the plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute
    {
        public string GUID => guid;
    }

    public class BepInDependency(string guid, BepInDependency.DependencyFlags flags) : Attribute
    {
        public enum DependencyFlags { SoftDependency }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"));
            Logger = new ManualLogSource(guid);
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile(string path)
    {
        /// <summary>
        /// Unlike BepInEx, which also saves the file with every bound entry, this stub only reads a
        /// file that is already there and never writes one.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var value = defaultValue;
            var current = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : [])
            {
                var text = line.Trim();
                if (text.StartsWith('[')) current = text.Trim('[', ']');
                else if (text.Split('=', 2) is [var name, var setting] && current == section && name.Trim() == key)
                    value = (T)Convert.ChangeType(setting.Trim(), typeof(T));
            }
            if (configDescription.AcceptableValues is AcceptableValueRange<T> range) value = range.Clamp(value);
            return new ConfigEntry<T> { Value = value };
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here skips the range clamp that BepInEx applies on set.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigDescription(string description, object acceptableValues)
    {
        public object AcceptableValues => acceptableValues;
    }

    public class AcceptableValueRange<T>(T minValue, T maxValue)
    {
        public T Clamp(T value) => Comparer<T>.Default.Compare(value, minValue) < 0 ? minValue : Comparer<T>.Default.Compare(value, maxValue) > 0 ? maxValue : value;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine("[Info   :" + sourceName + "] " + data);
    }
}
