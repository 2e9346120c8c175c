using System;

namespace XPlugin.Security.AntiCheatValue
{
    /// <summary>
    /// An int kept masked in memory: the stored bits are the value XOR a random key chosen at each
    /// assignment, so scanning memory for the plain number does not find it. It converts to and
    /// from int implicitly and so takes part in arithmetic and comparison as an int does; default
    /// (cint) is 0. Equality and hashing use the value.
    /// </summary>
    [Serializable]
    public struct cint
    {
        private int key;
        private int masked;

        public cint(int value)
        {
            key = MaskKey.Next();
            masked = value ^ key;
        }

        public int Value
        {
            get => masked ^ key;
            set
            {
                key = MaskKey.Next();
                masked = value ^ key;
            }
        }

        public static implicit operator cint(int value) => new cint(value);
        public static implicit operator int(cint value) => value.Value;

        public override bool Equals(object obj) => obj is cint c ? Value == c.Value : obj is int i && Value == i;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// Keys for the masked value types; never 0, so a stored value never equals its plain bits.
    /// </summary>
    internal static class MaskKey
    {
        private static readonly Random random = new Random();

        public static int Next()
        {
            lock (random)
            {
                int k;
                do
                {
                    k = random.Next(int.MinValue, int.MaxValue);
                } while (k == 0);

                return k;
            }
        }

        public static long NextLong()
        {
            return ((long)Next() << 32) ^ (uint)Next();
        }
    }
}
