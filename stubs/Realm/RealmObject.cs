// Stand-in for Realm .NET 10.x (not served here): the Fody-era RealmObjectBase accessor API that CprSessionTable
// uses, written from this app's calls. A managed object reads and writes a row (column -> value) of its realm's store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public abstract class RealmObjectBase : INotifyPropertyChanged
    {
        internal Realm _realm;
        internal JObject _row;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsManaged => _row != null;

        /// <summary>False once the object was removed from its realm (or its write was rolled back).</summary>
        public bool IsValid => _row == null || _row.Root == _realm.Store.Root;

        protected RealmValue GetValue(string propertyName) => new RealmValue(_row[propertyName]);

        protected void SetValue(string propertyName, RealmValue val)
        {
            _realm.EnsureInWrite();
            _row[propertyName] = val.Token;
            RaisePropertyChanged(propertyName);
        }

        protected void SetValueUnique(string propertyName, RealmValue val)
        {
            if (!JToken.DeepEquals(_row[propertyName] ?? JValue.CreateNull(), val.Token))
            {
                throw new InvalidOperationException("Once set, primary key properties may not be modified.");
            }
        }

        /// <summary>A plain list while unmanaged; afterwards a live list over the stored column.</summary>
        protected IList<T> GetListValue<T>(string propertyName)
        {
            if (!IsManaged)
            {
                return new List<T>();
            }
            if (!(_row[propertyName] is JArray array))
            {
                _row[propertyName] = array = new JArray();
            }
            return new RealmList<T>(_realm, array);
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
        }

        public override bool Equals(object obj) =>
            IsManaged ? obj is RealmObjectBase other && ReferenceEquals(other._row, _row) : ReferenceEquals(this, obj);

        public override int GetHashCode() => IsManaged ? RuntimeHelpers.GetHashCode(_row) : RuntimeHelpers.GetHashCode(this);

        // ---- mapping between objects and rows ----

        internal class Column
        {
            public PropertyInfo Property;
            public FieldInfo AutoField; // the compiler's backing field when the property is automatic
            public bool IsPrimaryKey;
        }

        private static readonly Dictionary<Type, Column[]> _columns = new Dictionary<Type, Column[]>();

        /// <summary>Persisted properties: public, readable, settable or a list, declared below RealmObjectBase.</summary>
        internal static Column[] Columns(Type type)
        {
            lock (_columns)
            {
                if (_columns.TryGetValue(type, out var cols))
                {
                    return cols;
                }
                cols = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.DeclaringType != typeof(RealmObjectBase) && p.DeclaringType != typeof(RealmObject)
                        && p.CanRead && p.GetIndexParameters().Length == 0
                        && (p.CanWrite || ListElementType(p.PropertyType) != null))
                    .Select(p => new Column
                    {
                        Property = p,
                        AutoField = p.DeclaringType.GetField($"<{p.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic),
                        IsPrimaryKey = p.GetCustomAttribute<PrimaryKeyAttribute>() != null
                    })
                    .ToArray();
                _columns[type] = cols;
                return cols;
            }
        }

        internal static Type ListElementType(Type type)
        {
            if (type == typeof(string) || type == typeof(byte[]))
            {
                return null;
            }
            var list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            return list?.GetGenericArguments()[0];
        }

        /// <summary>Copies this unmanaged object's values into a row and makes the object managed by it.</summary>
        internal void Manage(Realm realm, JObject row)
        {
            foreach (var col in Columns(GetType()))
            {
                row[col.Property.Name] = realm.ToToken(col.Property.GetValue(this));
            }
            Bind(realm, row);
        }

        /// <summary>Attaches the object to a row: automatic properties are loaded from it, cached plain lists are dropped.</summary>
        internal void Bind(Realm realm, JObject row)
        {
            _realm = realm;
            _row = row;
            for (var t = GetType(); t != typeof(RealmObjectBase); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (ListElementType(f.FieldType) != null && f.GetValue(this) is IList list && !(list is IRealmList))
                    {
                        f.SetValue(this, null);
                    }
                }
            }
            var auto = Columns(GetType()).Where(c => c.AutoField != null).ToList();
            foreach (var col in auto)
            {
                col.AutoField.SetValue(this, realm.FromToken(col.Property.PropertyType, row[col.Property.Name], row, col.Property.Name));
            }
            if (auto.Count > 0)
            {
                realm.Store.Track(this);
            }
        }

        /// <summary>Writes automatic (non-accessor) properties back to the row; called when a write commits.</summary>
        internal void Flush()
        {
            foreach (var col in Columns(GetType()).Where(c => c.AutoField != null))
            {
                var value = col.AutoField.GetValue(this);
                if (!(value is IRealmList))
                {
                    _row[col.Property.Name] = _realm.ToToken(value);
                }
            }
        }
    }

    public class RealmObject : RealmObjectBase
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
