// Stand-in of Windows Phone's IsolatedStorageSettings: the app's settings, written by Save() to a file
// of the application's isolated store and read back on the next start, each value keeping its type.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Read()); }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        /// <summary>
        /// Only this method writes the file in this stub, while on the phone the settings are also
        /// saved when the app closes.
        /// </summary>
        public void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.CreateFile(FileName))
            {
                JsonSerializer.Serialize(file, values.ToDictionary(v => v.Key, v => new[] { v.Value.GetType().FullName, JsonSerializer.Serialize(v.Value) }));
            }
        }

        private static IsolatedStorageSettings Read()
        {
            var settings = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (var file = store.OpenFile(FileName, FileMode.Open))
                {
                    foreach (var value in JsonSerializer.Deserialize<Dictionary<string, string[]>>(file))
                    {
                        settings.values[value.Key] = JsonSerializer.Deserialize(value.Value[1], Type.GetType(value.Value[0]));
                    }
                }
            }
            return settings;
        }
    }
}
