// Stand-in for Realm .NET 10.x (not served here): the Realm instance API a session store needs (instance, write
// transactions, add/upsert by primary key, query, find, remove), written from this app's needs. The data really
// persists: every realm file is a JSON document <DatabasePath>.json (default.realm.json in FileSystem.AppDataDirectory
// by default), written when a write transaction commits and read by the first GetInstance of a process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace Realms
{
    public class RealmConfiguration
    {
        /// <summary>
        /// Only the default path exists. Realm also takes a path in the constructor and lets
        /// DefaultConfiguration be set, and this stub offers neither.
        /// </summary>
        public RealmConfiguration()
        {
            DatabasePath = Path.Combine(FileSystem.AppDataDirectory, "default.realm");
        }

        public string DatabasePath { get; }

        /// <summary>Built at each read (HOME is read then).</summary>
        public static RealmConfiguration DefaultConfiguration => new RealmConfiguration();
    }

    public class RealmException : Exception
    {
        public RealmException(string message) : base(message)
        {
        }
    }

    public class RealmInvalidTransactionException : RealmException
    {
        public RealmInvalidTransactionException(string message) : base(message)
        {
        }
    }

    public class RealmDuplicatePrimaryKeyValueException : RealmException
    {
        public RealmDuplicatePrimaryKeyValueException(string message) : base(message)
        {
        }
    }

    /// <summary>One realm file loaded in this process; every Realm instance for the same path shares it.</summary>
    internal sealed class RealmStore
    {
        private static readonly Dictionary<string, RealmStore> _stores = new Dictionary<string, RealmStore>();
        private readonly List<WeakReference<RealmObjectBase>> _tracked = new List<WeakReference<RealmObjectBase>>();
        internal readonly SemaphoreSlim WriteLock = new SemaphoreSlim(1, 1);

        private RealmStore(string filePath)
        {
            FilePath = filePath;
            Root = new JObject();
            if (File.Exists(filePath))
            {
                using (var reader = new JsonTextReader(new StreamReader(filePath)) { DateParseHandling = DateParseHandling.None })
                {
                    Root = JObject.Load(reader);
                }
            }
        }

        public string FilePath { get; }

        public JObject Root { get; set; }

        public Transaction Transaction { get; set; }

        public static RealmStore Open(string filePath)
        {
            lock (_stores)
            {
                if (!_stores.TryGetValue(filePath, out var store))
                {
                    _stores[filePath] = store = new RealmStore(filePath);
                }
                return store;
            }
        }

        public JArray Table(string name)
        {
            if (!(Root[name] is JArray table))
            {
                Root[name] = table = new JArray();
            }
            return table;
        }

        /// <summary>Objects with automatic properties hold values outside the row; they are written back on commit.</summary>
        public void Track(RealmObjectBase obj)
        {
            lock (_tracked)
            {
                _tracked.RemoveAll(w => !w.TryGetTarget(out _));
                _tracked.Add(new WeakReference<RealmObjectBase>(obj));
            }
        }

        public void Save()
        {
            lock (_tracked)
            {
                foreach (var weak in _tracked)
                {
                    if (weak.TryGetTarget(out var obj) && obj.IsValid)
                    {
                        obj.Flush();
                    }
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, Root.ToString(Formatting.None));
            File.Move(temp, FilePath, true);
        }
    }

    public sealed class Transaction : IDisposable
    {
        private readonly RealmStore _store;
        private readonly JObject _backup;
        private bool _done;

        internal Transaction(RealmStore store)
        {
            _store = store;
            _backup = (JObject)store.Root.DeepClone();
            OwnerThread = Environment.CurrentManagedThreadId;
        }

        internal int OwnerThread { get; }

        public void Commit()
        {
            if (_done)
            {
                throw new RealmInvalidTransactionException("The transaction has already been committed or rolled back.");
            }
            try
            {
                _store.Save();
            }
            finally
            {
                End();
            }
        }

        /// <summary>Restores the data as it was when the write began; objects bound to rows made since become invalid.</summary>
        public void Rollback()
        {
            if (!_done)
            {
                _store.Root = _backup;
                End();
            }
        }

        public void Dispose() => Rollback();

        private void End()
        {
            _done = true;
            _store.Transaction = null;
            _store.WriteLock.Release();
        }
    }

    public sealed class Realm
    {
        private Realm(RealmConfiguration config)
        {
            Store = RealmStore.Open(config.DatabasePath + ".json");
        }

        internal RealmStore Store { get; }

        /// <summary>
        /// There is no thread check. Realm throws when an instance is used on a thread other than
        /// the one that opened it, but any thread may use this one.
        /// </summary>
        public static Realm GetInstance(RealmConfiguration config = null) => new Realm(config ?? RealmConfiguration.DefaultConfiguration);

        /// <summary>Waits for another thread's write to end; a nested write on the same thread throws, as in Realm.</summary>
        public Transaction BeginWrite()
        {
            var current = Store.Transaction;
            if (current != null && current.OwnerThread == Environment.CurrentManagedThreadId)
            {
                throw new RealmInvalidTransactionException("The Realm is already in a write transaction on this thread.");
            }
            Store.WriteLock.Wait();
            return Store.Transaction = new Transaction(Store);
        }

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        /// <summary>Makes the object managed; with update, an object with the same primary key is overwritten.</summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObjectBase
        {
            EnsureInWrite();
            if (obj.IsManaged)
            {
                if (obj._realm.Store == Store)
                {
                    return obj;
                }
                // Realm throws its subtype RealmObjectManagedByAnotherRealmException here, while
                // this stub throws the plain RealmException.
                throw new RealmException("The object is already managed by another realm.");
            }
            var type = obj.GetType();
            var table = Store.Table(type.Name);
            var pk = RealmObjectBase.Columns(type).FirstOrDefault(c => c.IsPrimaryKey);
            JObject row = null;
            if (pk != null)
            {
                var key = ToToken(pk.Property.GetValue(obj));
                row = table.OfType<JObject>().FirstOrDefault(r => JToken.DeepEquals(r[pk.Property.Name], key));
                if (row != null && !update)
                {
                    throw new RealmDuplicatePrimaryKeyValueException($"A {type.Name} with primary key {key} already exists.");
                }
                row?.RemoveAll();
            }
            if (row == null)
            {
                row = new JObject();
                table.Add(row);
            }
            obj.Manage(this, row);
            return obj;
        }

        public IQueryable<T> All<T>() where T : RealmObjectBase
        {
            // The result is a snapshot of the rows at the time of the call, queried by LINQ to
            // Objects. Realm's results are live and see later writes.
            return Store.Table(typeof(T).Name).OfType<JObject>().ToList()
                .Select(row => (T)Materialize(typeof(T), row)).ToList().AsQueryable();
        }

        public T Find<T>(string primaryKey) where T : RealmObjectBase
        {
            // Only string keys are supported. Realm also finds by other key types such as long and
            // ObjectId, and it throws RealmClassLacksPrimaryKeyException where this throws
            // RealmException.
            var pk = RealmObjectBase.Columns(typeof(T)).FirstOrDefault(c => c.IsPrimaryKey)
                ?? throw new RealmException($"{typeof(T).Name} does not have a primary key.");
            var key = ToToken(primaryKey);
            var row = Store.Table(typeof(T).Name).OfType<JObject>().FirstOrDefault(r => JToken.DeepEquals(r[pk.Property.Name], key));
            return row == null ? null : (T)Materialize(typeof(T), row);
        }

        public void Remove(RealmObjectBase obj)
        {
            EnsureInWrite();
            if (obj == null || !obj.IsManaged || obj._realm.Store != Store)
            {
                throw new ArgumentException("The object is not managed by this realm.", nameof(obj));
            }
            obj._row.Remove();
        }

        // ---- conversions between values and stored tokens ----

        internal void EnsureInWrite()
        {
            if (Store.Transaction == null)
            {
                throw new RealmInvalidTransactionException("Cannot modify managed objects outside of a write transaction.");
            }
        }

        internal JToken ToToken(object value)
        {
            switch (value)
            {
                case null:
                    return JValue.CreateNull();
                case RealmValue realmValue:
                    return realmValue.Token;
                // A related object is stored as a copy nested in the row, not as a link. Later
                // changes to the managed original don't reach this copy, whereas Realm stores a
                // link to the object.
                case RealmObjectBase obj when obj.IsManaged:
                    return obj._row.DeepClone();
                case RealmObjectBase obj:
                    var row = new JObject();
                    obj.Manage(this, row);
                    return row;
                case string _:
                case byte[] _:
                    return new JValue(value);
                case Enum e:
                    return new JValue(Convert.ToInt64(e));
                case IEnumerable items:
                    return new JArray(items.Cast<object>().Select(ToToken));
                default:
                    return JToken.FromObject(value);
            }
        }

        internal object FromToken(Type type, JToken token, JObject owner = null, string column = null)
        {
            var element = RealmObjectBase.ListElementType(type);
            if (element != null)
            {
                if (!(token is JArray array))
                {
                    array = new JArray();
                    if (owner != null)
                    {
                        owner[column] = array;
                    }
                }
                var live = typeof(RealmList<>).MakeGenericType(element);
                if (type.IsAssignableFrom(live))
                {
                    return Activator.CreateInstance(live, this, array);
                }
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in array)
                {
                    copy.Add(FromToken(element, item));
                }
                return copy;
            }
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(RealmObjectBase).IsAssignableFrom(type))
            {
                return Materialize(type, (JObject)token);
            }
            return token.ToObject(type);
        }

        internal RealmObjectBase Materialize(Type type, JObject row)
        {
            var obj = (RealmObjectBase)Activator.CreateInstance(type, true);
            obj.Bind(this, row);
            return obj;
        }
    }
}
