// Stand-in for Realm .NET 10.x (not served here): RealmValue, the value passed through GetValue/SetValue.
using System;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public readonly struct RealmValue
    {
        internal RealmValue(JToken token)
        {
            Token = token ?? JValue.CreateNull();
        }

        internal JToken Token { get; }

        public bool IsNull => Token.Type == JTokenType.Null;

        /// <summary>
        /// Json.NET does the conversion here, so null gives default(T) and compatible types are
        /// coerced; Realm's RealmValue throws when the stored type does not match.
        /// </summary>
        public T As<T>() => IsNull ? default : Token.ToObject<T>();

        private static RealmValue From(object value) => new RealmValue(value == null ? JValue.CreateNull() : new JValue(value));

        public static implicit operator RealmValue(string v) => From(v);
        public static implicit operator RealmValue(int v) => From(v);
        public static implicit operator RealmValue(double v) => From(v);
        public static implicit operator RealmValue(byte v) => From(v);
        public static implicit operator RealmValue(short v) => From(v);
        public static implicit operator RealmValue(bool v) => From(v);
        public static implicit operator RealmValue(byte[] v) => From(v);
        public static implicit operator RealmValue(DateTimeOffset v) => From(v);

        public static explicit operator string(RealmValue v) => v.As<string>();
        public static explicit operator int(RealmValue v) => v.As<int>();
        public static explicit operator double(RealmValue v) => v.As<double>();
        public static explicit operator byte(RealmValue v) => v.As<byte>();
        public static explicit operator short(RealmValue v) => v.As<short>();
        public static explicit operator bool(RealmValue v) => v.As<bool>();
        public static explicit operator byte[](RealmValue v) => v.As<byte[]>();
        public static explicit operator DateTimeOffset(RealmValue v) => v.As<DateTimeOffset>();
    }
}
