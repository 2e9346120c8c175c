using System;

namespace XPlugin.Security.AntiCheatValue
{
    /// <summary>
    /// A float kept masked in memory: its bits XOR a random key, as cint does for int. It converts
    /// to and from float implicitly. default(cfloat) is 0.
    /// </summary>
    [Serializable]
    public struct cfloat : IEquatable<cfloat>, IComparable<cfloat>, IComparable, IFormattable
    {
        private int key;
        private int masked;

        public cfloat(float value)
        {
            key = MaskKey.Next();
            masked = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public float Value
        {
            get => BitConverter.Int32BitsToSingle(masked ^ key);
            set
            {
                key = MaskKey.Next();
                masked = BitConverter.SingleToInt32Bits(value) ^ key;
            }
        }

        public static cfloat Encode(float value) => new cfloat(value);

        public static implicit operator cfloat(float value) => new cfloat(value);
        public static implicit operator float(cfloat value) => value.Value;

        public bool Equals(cfloat other) => Value.Equals(other.Value);
        public override bool Equals(object obj) => obj is cfloat c ? Equals(c) : obj is float f && Value.Equals(f);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(cfloat other) => Value.CompareTo(other.Value);
        public int CompareTo(object obj) => obj is cfloat c ? CompareTo(c) : Value.CompareTo(obj);
        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }
}
