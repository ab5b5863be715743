// Stand-in for Xamarin.Essentials 1.x (the served package throws on this platform): FileSystem and Preferences.
// Folders are under $HOME (read at each call); preferences are kept in $HOME/.local/share/cprmeter/preferences.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// Unlike the real FileSystem on Android, which gives the app's private storage, folders
        /// here sit under the host's HOME, and each read creates them.
        /// </summary>
        private static string Home => Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Home, ".local", "share", "cprmeter")).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Home, ".cache", "cprmeter")).FullName;
    }

    public static class Preferences
    {
        private static readonly object _lock = new object();

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);
        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);
        public static long Get(string key, long defaultValue) => Get<long>(key, defaultValue);
        public static double Get(string key, double defaultValue) => Get<double>(key, defaultValue);

        public static void Set(string key, string value) => Set<string>(key, value);
        public static void Set(string key, bool value) => Set<bool>(key, value);
        public static void Set(string key, int value) => Set<int>(key, value);
        public static void Set(string key, long value) => Set<long>(key, value);
        public static void Set(string key, double value) => Set<double>(key, value);

        private static T Get<T>(string key, T defaultValue) => Read(values =>
        {
            if (!values.TryGetValue(key, out var token) || token.Type == JTokenType.Null)
            {
                return defaultValue;
            }
            try
            {
                return token.ToObject<T>();
            }
            catch (Exception)
            {
                return defaultValue;
            }
        });

        /// <summary>Setting null removes the key, as Essentials does.</summary>
        private static void Set<T>(string key, T value) => Change(values =>
        {
            if (value == null)
            {
                values.Remove(key);
            }
            else
            {
                values[key] = JToken.FromObject(value);
            }
        });

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        /// <summary>Strings stay strings (no date parsing), so a stored text comes back unchanged.</summary>
        private static JObject Load(string path)
        {
            if (!File.Exists(path))
            {
                return new JObject();
            }
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader);
            }
        }

        private static TResult Read<TResult>(Func<JObject, TResult> read)
        {
            lock (_lock)
            {
                var path = FilePath;
                return read(Load(path));
            }
        }

        /// <summary>
        /// Unlike the real class, which uses Android shared preferences, each Set here reloads and
        /// rewrites the whole JSON file, going through a temporary file.
        /// </summary>
        private static void Change(Action<JObject> change)
        {
            lock (_lock)
            {
                var path = FilePath;
                var values = Load(path);
                change(values);
                File.WriteAllText(path + ".tmp", values.ToString(Formatting.Indented));
                File.Move(path + ".tmp", path, true);
            }
        }
    }
}
