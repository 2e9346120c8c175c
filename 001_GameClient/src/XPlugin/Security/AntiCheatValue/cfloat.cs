using System;

namespace XPlugin.Security.AntiCheatValue
{
    /// <summary>
    /// A float kept masked in memory: its bits XOR a random key, as cint does for int. A float
    /// converts to it implicitly; Value reads it back. default(cfloat) is 0.
    /// </summary>
    [Serializable]
    public struct cfloat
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

        public static implicit operator cfloat(float value) => new cfloat(value);

        public override bool Equals(object obj) => obj is cfloat c ? Value.Equals(c.Value) : obj is float f && Value.Equals(f);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
