using System;

namespace XPlugin.Security.AntiCheatValue
{
    /// <summary>
    /// A long kept masked in memory, as cint does for int: it converts to and from long implicitly
    /// (and from int), so it works in arithmetic and comparison as a long. default(clong) is 0.
    /// </summary>
    [Serializable]
    public struct clong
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

        public override bool Equals(object obj) => obj is clong c ? Value == c.Value : obj is long l && Value == l;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
