using System;

namespace XPlugin.Security.AntiCheatValue
{
    /// <summary>
    /// A long kept masked in memory, as cint does for int: it converts to and from long implicitly
    /// (and from int), so it works in arithmetic and comparison as a long. default(clong) is 0.
    /// </summary>
    [Serializable]
    public struct clong : IEquatable<clong>, IComparable<clong>, IComparable, IFormattable
    {
        private long key;
        private long masked;

        public clong(long value)
        {
            key = MaskKey.NextLong();
            masked = value ^ key;
        }

        public long Value
        {
            get => masked ^ key;
            set
            {
                key = MaskKey.NextLong();
                masked = value ^ key;
            }
        }

        public static clong Encode(long value) => new clong(value);

        public static implicit operator clong(long value) => new clong(value);
        public static implicit operator long(clong value) => value.Value;

        public static clong operator ++(clong a) => new clong(a.Value + 1);
        public static clong operator --(clong a) => new clong(a.Value - 1);

        public bool Equals(clong other) => Value == other.Value;
        public override bool Equals(object obj) => obj is clong c ? Equals(c) : obj is long l && Value == l;
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(clong other) => Value.CompareTo(other.Value);
        public int CompareTo(object obj) => obj is clong c ? CompareTo(c) : Value.CompareTo(obj);
        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }
}
