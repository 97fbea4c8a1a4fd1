// Replacement for the Firebase Realtime Database server: one JSON tree (Newtonsoft) kept in
// memory, loaded from and saved to the file that the environment variable GAME_DB_FILE names,
// if any. The database URL is not contacted. Calls finish at once (completed tasks).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        /// <summary>Ignored: the tree is local.</summary>
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { }
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        static JObject _root;

        public DatabaseReference RootReference => new DatabaseReference(new string[0]);

        public DatabaseReference GetReference(string path) => RootReference.Child(path);

        /// <summary>Drops the tree in memory; the next call loads it again (from the file, if named).</summary>
        public static void ResetForTests() { _root = null; }

        static string FilePath => Environment.GetEnvironmentVariable("GAME_DB_FILE");

        internal static JObject Root
        {
            get
            {
                if (_root == null)
                {
                    string file = FilePath;
                    _root = !string.IsNullOrEmpty(file) && File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                }
                return _root;
            }
        }

        internal static JToken Get(string[] path)
        {
            JToken node = Root;
            foreach (string key in path)
            {
                if (node is JObject obj) node = obj[key];
                else if (node is JArray arr && int.TryParse(key, out int i) && i >= 0 && i < arr.Count) node = arr[i];
                else return null;
                if (node == null || node.Type == JTokenType.Null) return null;
            }
            return node;
        }

        /// <summary>Writes value at path (null or empty removes it), making the parents it needs.</summary>
        internal static void Set(string[] path, JToken value)
        {
            bool remove = value == null || value.Type == JTokenType.Null || (value is JContainer c && c.Count == 0);
            if (path.Length == 0)
            {
                // A root value that is not an object becomes an empty object here, whereas
                // Firebase can hold a plain value at the root.
                _root = remove ? new JObject() : value as JObject ?? new JObject();
            }
            else
            {
                JObject parent = Root;
                for (int i = 0; i < path.Length - 1; i++)
                {
                    if (!(parent[path[i]] is JObject next))
                    {
                        if (remove) return;
                        parent[path[i]] = next = new JObject();
                    }
                    parent = next;
                }
                // Removing the last child leaves its parent as an empty object that Get still
                // finds, so a snapshot of that parent exists here, while Firebase drops empty
                // nodes.
                if (remove) parent.Remove(path[path.Length - 1]);
                else parent[path[path.Length - 1]] = value.DeepClone();
            }
            string file = FilePath;
            if (!string.IsNullOrEmpty(file)) File.WriteAllText(file, Root.ToString(Formatting.Indented));
        }

        /// <summary>Firebase shapes: Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool.</summary>
        internal static object ToValue(JToken t)
        {
            switch (t?.Type)
            {
                case null: case JTokenType.Null: return null;
                case JTokenType.Object: return ((JObject)t).Properties().Where(p => p.Value.Type != JTokenType.Null).ToDictionary(p => p.Name, p => ToValue(p.Value));
                case JTokenType.Array: return t.Select(ToValue).ToList();
                case JTokenType.Integer: return t.Value<long>();
                case JTokenType.Float: return t.Value<double>();
                case JTokenType.Boolean: return t.Value<bool>();
                default: return t.ToString();
            }
        }

        internal static JToken FromValue(object v)
        {
            switch (v)
            {
                case null: return null;
                case IDictionary d:
                    var obj = new JObject();
                    foreach (DictionaryEntry e in d) obj[e.Key.ToString()] = FromValue(e.Value);
                    return obj;
                case IList l: return new JArray(l.Cast<object>().Select(FromValue));
                default: return JToken.FromObject(v);
            }
        }
    }

    public class DatabaseReference
    {
        readonly string[] _path;

        internal DatabaseReference(string[] path) { _path = path; }

        public string Key => _path.Length == 0 ? null : _path[_path.Length - 1];

        /// <summary>
        /// Segments are not checked here, unlike Firebase, which rejects keys holding '.', '#',
        /// '$', '[' or ']'.
        /// </summary>
        public DatabaseReference Child(string path) =>
            new DatabaseReference(_path.Concat(path.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());

        public Task<DataSnapshot> GetValueAsync() =>
            Task.FromResult(new DataSnapshot(Key, FirebaseDatabase.Get(_path)?.DeepClone()));

        public Task SetValueAsync(object value)
        {
            FirebaseDatabase.Set(_path, FirebaseDatabase.FromValue(value));
            return Task.CompletedTask;
        }

        public Task SetRawJsonValueAsync(string json)
        {
            FirebaseDatabase.Set(_path, JToken.Parse(json));
            return Task.CompletedTask;
        }

        /// <summary>Runs the handler once on the current value; Success writes its data, Abort leaves it.</summary>
        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            var data = new MutableData { Token = FirebaseDatabase.Get(_path)?.DeepClone() };
            TransactionResult result = transaction(data);
            if (result != null && result.Data != null) FirebaseDatabase.Set(_path, result.Data.Token);
            return GetValueAsync();
        }
    }

    public class DataSnapshot
    {
        readonly JToken _token;

        internal DataSnapshot(string key, JToken token) { Key = key; _token = token; }

        public string Key { get; }
        public bool Exists => _token != null;
        public object Value => FirebaseDatabase.ToValue(_token);

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (_token is JObject obj)
                    return obj.Properties().Where(p => p.Value.Type != JTokenType.Null).Select(p => new DataSnapshot(p.Name, p.Value)).ToList();
                if (_token is JArray arr)
                    return arr.Select((t, i) => new DataSnapshot(i.ToString(), t)).Where(s => s._token.Type != JTokenType.Null).ToList();
                return new List<DataSnapshot>();
            }
        }

        public string GetRawJsonValue() => _token?.ToString(Formatting.None);
    }

    public class MutableData
    {
        internal JToken Token;

        public object Value
        {
            get => FirebaseDatabase.ToValue(Token);
            set => Token = FirebaseDatabase.FromValue(value);
        }
    }

    public class TransactionResult
    {
        internal MutableData Data;

        public static TransactionResult Success(MutableData data) => new TransactionResult { Data = data };
        public static TransactionResult Abort() => new TransactionResult();
    }
}
