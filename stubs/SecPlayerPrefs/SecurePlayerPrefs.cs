// Stand-in for SecurePlayerPrefs: ints and floats kept plainly in prefs.json in the data folder, written by Save().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SecPlayerPrefs
{
    public static class SecurePlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        }

        static readonly object gate = new object();
        static Store store;
        static string loadedFrom;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        static string FilePath(string folder) => Path.Combine(folder, "prefs.json");

        // Loads lazily, and again whenever the data folder has changed since the last load.
        static Store Current()
        {
            string folder = Engine.DataFolder;
            if (store != null && loadedFrom == folder) return store;
            store = new Store();
            loadedFrom = folder;
            try
            {
                if (File.Exists(FilePath(folder)))
                    store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath(folder)), options) ?? new Store();
                store.ints ??= new Dictionary<string, int>();
                store.floats ??= new Dictionary<string, float>();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
            {
                store = new Store();
                Debug.LogWarning("SecurePlayerPrefs: could not read " + FilePath(folder) + ": " + e.Message);
            }
            return store;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (gate) return Current().ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            lock (gate) { var s = Current(); s.floats.Remove(key); s.ints[key] = value; }
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (gate) return Current().floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            lock (gate) { var s = Current(); s.ints.Remove(key); s.floats[key] = value; }
        }

        public static void Save()
        {
            lock (gate)
            {
                var s = Current();
                try
                {
                    Directory.CreateDirectory(loadedFrom);
                    File.WriteAllText(FilePath(loadedFrom), JsonSerializer.Serialize(s, options));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Debug.LogError("SecurePlayerPrefs: could not save " + FilePath(loadedFrom) + ": " + e.Message);
                }
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                store = new Store();
                loadedFrom = Engine.DataFolder;
                try
                {
                    if (File.Exists(FilePath(loadedFrom))) File.Delete(FilePath(loadedFrom));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Debug.LogError("SecurePlayerPrefs: could not delete " + FilePath(loadedFrom) + ": " + e.Message);
                }
            }
        }
    }
}
