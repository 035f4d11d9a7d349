// Stand-in for Xam.Plugins.Settings: settings kept in a JSON file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    /// <summary>
    /// Values live in one JSON file that is read and rewritten whole on each call, rather than in
    /// the platform's preference store that the plugin uses.
    /// </summary>
    class FileSettings : ISettings
    {
        readonly object sync = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "settings.json");

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (sync)
                return Load().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (sync)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = new JValue((object)value);
                Save(values);
            }
            return true;
        }

        public void Remove(string key)
        {
            lock (sync)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        static Dictionary<string, JToken> Load() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) : new Dictionary<string, JToken>();

        static void Save(Dictionary<string, JToken> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }
}
