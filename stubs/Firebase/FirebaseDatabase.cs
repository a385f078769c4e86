// Stand-in for the Firebase Realtime Database: keeps JSON under the data folder, a file per path (<data>/firebase/<path>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        FirebaseDatabase() { }

        public DatabaseReference RootReference => new DatabaseReference(new string[0]);

        public DatabaseReference GetReference(string path) => RootReference.Child(path);

        public void SetPersistenceEnabled(bool enabled) { }
    }

    public sealed class DatabaseReference
    {
        static readonly object gate = new object();
        readonly string[] segments;

        internal DatabaseReference(string[] segments) { this.segments = segments; }

        public DatabaseReference Child(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            var added = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in added)
                if (s.IndexOfAny(new[] { '.', '#', '$', '[', ']', '\\' }) >= 0)
                    throw new ArgumentException("Invalid Firebase Database path: " + path);
            return new DatabaseReference(segments.Concat(added).ToArray());
        }

        public void KeepSynced(bool keepSynced) { }

        // The data folder is read at call time, so a changed GAME_DATA / DataFolder is picked up.
        string FilePath() => Path.GetFullPath(Path.Combine(new[] { Engine.DataFolder, "firebase" }.Concat(segments).ToArray()) + ".json");
        string FolderPath(string file) => file.Substring(0, file.Length - ".json".Length);

        // A file where a folder should be makes the operation fail (File.Exists alone would just say "nothing stored").
        static void CheckFolders(string file)
        {
            for (var d = Path.GetDirectoryName(file); !string.IsNullOrEmpty(d); d = Path.GetDirectoryName(d))
                if (File.Exists(d)) throw new IOException(d + " is a file, not a folder");
        }

        // Written at once, as the real database writes its local cache first, so a save on quit is kept.
        public Task SetRawJsonValueAsync(string json)
        {
            string file = FilePath();
            try
            {
                using (var doc = JsonDocument.Parse(json ?? "null"))
                    if (doc.RootElement.ValueKind == JsonValueKind.Null) { Remove(file); return Task.CompletedTask; }
                lock (gate)
                {
                    CheckFolders(file);
                    if (Directory.Exists(FolderPath(file))) Directory.Delete(FolderPath(file), true);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file + ".tmp", json);
                    File.Move(file + ".tmp", file, true);
                }
                return Task.CompletedTask;
            }
            catch (Exception e) { return Task.FromException(e); }
        }

        // Read at once from the local files, so a run goes the same way each time.
        public Task<DataSnapshot> GetValueAsync()
        {
            string file = FilePath();
            try
            {
                lock (gate)
                {
                    CheckFolders(file);
                    return Task.FromResult(new DataSnapshot(File.Exists(file) ? File.ReadAllText(file) : null));
                }
            }
            catch (Exception e) { return Task.FromException<DataSnapshot>(e); }
        }

        public Task RemoveValueAsync()
        {
            string file = FilePath();
            return Task.Run(() => Remove(file));
        }

        void Remove(string file)
        {
            lock (gate)
            {
                CheckFolders(file);
                if (File.Exists(file)) File.Delete(file);
                if (Directory.Exists(FolderPath(file))) Directory.Delete(FolderPath(file), true);
            }
        }
    }

    public sealed class DataSnapshot
    {
        readonly string json;

        internal DataSnapshot(string json) { this.json = json; }

        // Parsed as Firebase gives it: Dictionary<string, object>, List<object>, string, long, double, bool; null when nothing is stored.
        public object Value
        {
            get
            {
                if (json == null) return null;
                using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
        }

        public string GetRawJsonValue() => json;

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
