// Stand-in for the Realm database package, which is not served here: a small working object store written from the
// app's calls. Every Realm opened on the same path shares one store; objects are live (a row read, then changed inside
// Write, is changed and saved); each Write saves the whole store to the configured file as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public abstract class RealmObject
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoredAttribute : Attribute
    {
    }

    public class RealmConfiguration
    {
        public RealmConfiguration(string databasePath)
        {
            DatabasePath = databasePath;
        }

        public string DatabasePath { get; }
        public ulong SchemaVersion { get; set; }
        /// <summary>
        /// The key is stored but never read: Save always writes plain JSON, unlike Realm, which
        /// encrypts the file with this key; SchemaVersion is likewise never read, so no migration
        /// ever runs.
        /// </summary>
        public byte[] EncryptionKey { get; set; }
    }

    public class RealmException : Exception
    {
        public RealmException(string message) : base(message) { }
    }

    public sealed class Realm : IDisposable
    {
        private static readonly Dictionary<string, List<RealmObject>> Stores = new Dictionary<string, List<RealmObject>>();
        private readonly List<RealmObject> _objects;
        private readonly string _path;

        private Realm(string path, List<RealmObject> objects)
        {
            _path = path;
            _objects = objects;
        }

        public static Realm GetInstance(RealmConfiguration config)
        {
            string path = Path.GetFullPath(config.DatabasePath);
            lock (Stores)
            {
                if (!Stores.TryGetValue(path, out var objects))
                {
                    objects = File.Exists(path) ? Load(path) : new List<RealmObject>();
                    Stores[path] = objects;
                }
                return new Realm(path, objects);
            }
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            // The result is a list copied at the time of the call, unlike Realm, whose query
            // results are live and show objects added or removed later.
            lock (_objects) return _objects.OfType<T>().ToList().AsQueryable();
        }

        public T Find<T>(string primaryKey) where T : RealmObject
        {
            PropertyInfo key = KeyOf(typeof(T)) ?? throw new RealmException(typeof(T).Name + " has no primary key.");
            lock (_objects) return _objects.OfType<T>().FirstOrDefault(o => Equals(key.GetValue(o)?.ToString(), primaryKey));
        }

        /// <summary>
        /// Add, Remove and RemoveAll change the store even when called outside Write, unlike Realm,
        /// which throws when a realm is changed outside a write transaction.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            lock (_objects)
            {
                if (_objects.Contains(obj)) return obj;
                foreach (PropertyInfo p in Stored(obj.GetType()).Where(p => p.GetValue(obj) is RealmObject linked && KeyOf(linked.GetType()) != null))
                    Add((RealmObject)p.GetValue(obj), true);

                PropertyInfo key = KeyOf(obj.GetType());
                if (update && key == null) throw new ArgumentException(obj.GetType().Name + " has no primary key: it can't be updated.");
                int existing = key == null ? -1 : _objects.FindIndex(o => o.GetType() == obj.GetType() && Equals(key.GetValue(o), key.GetValue(obj)));
                if (existing < 0)
                {
                    _objects.Add(obj);
                    return obj;
                }
                if (!update) throw new RealmException("An object of type " + obj.GetType().Name + " with the key " + key.GetValue(obj) + " already exists.");
                // The added object takes the row's place; the row's older handles see the new values too.
                foreach (PropertyInfo p in Stored(obj.GetType())) p.SetValue(_objects[existing], p.GetValue(obj));
                _objects[existing] = obj;
                return obj;
            }
        }

        public void Remove(RealmObject obj)
        {
            lock (_objects) _objects.Remove(obj);
        }

        public void RemoveAll(string className)
        {
            Type type = Schema.RealmSchema.DefaultTypes.FirstOrDefault(t => t.Name == className)
                        ?? throw new ArgumentException("The class " + className + " is not in the schema.");
            lock (_objects) _objects.RemoveAll(o => o.GetType() == type);
        }

        public void RemoveAll<T>() where T : RealmObject
        {
            lock (_objects) _objects.RemoveAll(o => o is T);
        }

        public void Write(Action action)
        {
            lock (_objects)
            {
                action();
                Save(_path);
            }
        }

        public void WriteCopy(RealmConfiguration config)
        {
            lock (_objects) Save(Path.GetFullPath(config.DatabasePath));
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Realm, which closes the instance.
        /// </summary>
        public void Dispose()
        {
        }

        private void Save(string path)
        {
            var rows = new JArray();
            foreach (RealmObject o in _objects)
                rows.Add(new JObject { ["Type"] = o.GetType().FullName + ", " + o.GetType().Assembly.GetName().Name, ["Row"] = ToJson(o) });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written aside then swapped in, so a process ended mid-write leaves the last saved store whole.
            File.WriteAllText(path + ".tmp", rows.ToString());
            if (File.Exists(path)) File.Replace(path + ".tmp", path, null);
            else File.Move(path + ".tmp", path);
        }

        private static List<RealmObject> Load(string path)
        {
            return JArray.Parse(File.ReadAllText(path))
                .Select(r => (RealmObject)FromJson((JObject)r["Row"], Type.GetType((string)r["Type"], true)))
                .ToList();
        }

        private static PropertyInfo KeyOf(Type type) =>
            type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null);

        private static IEnumerable<PropertyInfo> Stored(Type type) =>
            type.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                                            && p.GetCustomAttribute<IgnoredAttribute>() == null);

        private static JToken ToJson(object value)
        {
            switch (value)
            {
                case null:
                    return JValue.CreateNull();
                case RealmObject obj:
                    var json = new JObject();
                    foreach (PropertyInfo p in Stored(obj.GetType())) json[p.Name] = ToJson(p.GetValue(obj));
                    return json;
                case IList list when !(value is string):
                    return new JArray(list.Cast<object>().Select(ToJson));
                default:
                    return JToken.FromObject(value);
            }
        }

        private static object FromJson(JToken json, Type type)
        {
            if (json == null || json.Type == JTokenType.Null) return null;
            if (typeof(RealmObject).IsAssignableFrom(type))
            {
                object obj = Activator.CreateInstance(type);
                foreach (PropertyInfo p in Stored(type)) p.SetValue(obj, FromJson(json[p.Name], p.PropertyType));
                return obj;
            }
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>))
            {
                Type item = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (JToken t in json) list.Add(FromJson(t, item));
                return list;
            }
            return json.ToObject(type);
        }
    }
}

namespace Realms.Schema
{
    public static class RealmSchema
    {
        internal static readonly List<Type> DefaultTypes = new List<Type>();

        public static void AddDefaultTypes(IEnumerable<Type> types)
        {
            lock (DefaultTypes) DefaultTypes.AddRange(types.Except(DefaultTypes).ToList());
        }
    }
}
