using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace XPlugin.QR
{
    /// <summary>
    /// Draws text as a QR code (ISO 18004): byte mode (UTF-8), error correction level M, the
    /// smallest of versions 1 to 10 that holds the text (up to 213 bytes; longer text throws
    /// ArgumentException), the mask with the lowest penalty, and a 4-module quiet zone. Each module
    /// is ModulePixels pixels square.
    /// </summary>
    public static class QRGenerator
    {
        public static int ModulePixels = 8;

        // Per version 1..10 at level M: EC codewords per block, blocks and data codewords of group 1
        // and of group 2.
        private static readonly int[,] Blocks =
        {
            {10, 1, 16, 0, 0}, {16, 1, 28, 0, 0}, {26, 1, 44, 0, 0}, {18, 2, 32, 0, 0}, {24, 2, 43, 0, 0},
            {16, 4, 27, 0, 0}, {18, 4, 31, 0, 0}, {22, 2, 38, 2, 39}, {22, 3, 36, 2, 37}, {26, 4, 43, 1, 44},
        };

        private static readonly int[][] Align =
        {
            new int[0], new[] {6, 18}, new[] {6, 22}, new[] {6, 26}, new[] {6, 30}, new[] {6, 34},
            new[] {6, 22, 38}, new[] {6, 24, 42}, new[] {6, 26, 46}, new[] {6, 28, 50},
        };

        public static Texture2D EncodeString(string text, Color dark, Color light)
        {
            bool[,] modules = Encode(text ?? "");
            int n = modules.GetLength(0);
            int quiet = 4;
            int px = Math.Max(1, ModulePixels);
            int size = (n + quiet * 2) * px;
            var colors = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                int my = y / px - quiet;
                for (int x = 0; x < size; x++)
                {
                    int mx = x / px - quiet;
                    bool on = mx >= 0 && my >= 0 && mx < n && my < n && modules[my, mx];
                    // Texture rows run bottom-up, so the code's first row is the texture's last.
                    colors[(size - 1 - y) * size + x] = on ? dark : light;
                }
            }

            var texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
            texture.SetPixels(colors);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// The code's modules, [row, column], true for dark.
        /// </summary>
        public static bool[,] Encode(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            int version = 0;
            for (int v = 1; v <= 10; v++)
            {
                int bits = DataCodewords(v) * 8 - 4 - (v < 10 ? 8 : 16);
                if (data.Length * 8 <= bits)
                {
                    version = v;
                    break;
                }
            }

            if (version == 0)
                throw new ArgumentException("Text too long for a QR code: " + data.Length + " bytes");

            byte[] codewords = Interleave(version, MakeData(version, data));
            int n = version * 4 + 17;
            var grid = new bool[n, n];
            var isFunction = new bool[n, n];
            DrawFunctionPatterns(version, grid, isFunction);
            PlaceData(codewords, grid, isFunction);

            int bestMask = 0;
            int bestPenalty = int.MaxValue;
            for (int mask = 0; mask < 8; mask++)
            {
                var trial = (bool[,])grid.Clone();
                ApplyMask(mask, trial, isFunction);
                DrawFormat(mask, trial);
                int penalty = Penalty(trial);
                if (penalty < bestPenalty)
                {
                    bestPenalty = penalty;
                    bestMask = mask;
                }
            }

            ApplyMask(bestMask, grid, isFunction);
            DrawFormat(bestMask, grid);
            return grid;
        }

        private static int DataCodewords(int version)
        {
            int i = version - 1;
            return Blocks[i, 1] * Blocks[i, 2] + Blocks[i, 3] * Blocks[i, 4];
        }

        private static byte[] MakeData(int version, byte[] data)
        {
            int capacity = DataCodewords(version);
            var bits = new List<bool>();
            Action<int, int> put = (value, count) =>
            {
                for (int i = count - 1; i >= 0; i--)
                    bits.Add(((value >> i) & 1) != 0);
            };
            put(0x4, 4); // byte mode
            put(data.Length, version < 10 ? 8 : 16);
            foreach (var b in data)
                put(b, 8);
            put(0, Math.Min(4, capacity * 8 - bits.Count)); // terminator
            while (bits.Count % 8 != 0)
                bits.Add(false);
            var result = new byte[capacity];
            int count = bits.Count / 8;
            for (int i = 0; i < count; i++)
            {
                int b = 0;
                for (int j = 0; j < 8; j++)
                    b = (b << 1) | (bits[i * 8 + j] ? 1 : 0);
                result[i] = (byte)b;
            }

            for (int i = count; i < capacity; i++)
                result[i] = (byte)((i - count) % 2 == 0 ? 0xEC : 0x11);
            return result;
        }

        private static byte[] Interleave(int version, byte[] data)
        {
            int i = version - 1;
            int ecLen = Blocks[i, 0];
            var dataBlocks = new List<byte[]>();
            var ecBlocks = new List<byte[]>();
            int offset = 0;
            for (int g = 0; g < 2; g++)
            {
                for (int b = 0; b < Blocks[i, 1 + g * 2]; b++)
                {
                    int len = Blocks[i, 2 + g * 2];
                    var block = new byte[len];
                    Array.Copy(data, offset, block, 0, len);
                    offset += len;
                    dataBlocks.Add(block);
                    ecBlocks.Add(ReedSolomon(block, ecLen));
                }
            }

            var result = new List<byte>();
            int maxLen = dataBlocks[dataBlocks.Count - 1].Length;
            for (int k = 0; k < maxLen; k++)
            {
                foreach (var block in dataBlocks)
                {
                    if (k < block.Length)
                        result.Add(block[k]);
                }
            }

            for (int k = 0; k < ecLen; k++)
            {
                foreach (var block in ecBlocks)
                    result.Add(block[k]);
            }

            return result.ToArray();
        }

        private static byte[] ReedSolomon(byte[] data, int ecLen)
        {
            // Generator polynomial: the product of (x - a^i) for i < ecLen, highest term first.
            var gen = new byte[ecLen + 1];
            gen[0] = 1;
            for (int i = 0; i < ecLen; i++)
            {
                byte root = GfPow(i);
                for (int j = i + 1; j > 0; j--)
                    gen[j] = (byte)(gen[j] ^ GfMul(gen[j - 1], root));
            }

            var rem = new byte[ecLen];
            foreach (var d in data)
            {
                byte factor = (byte)(d ^ rem[0]);
                Array.Copy(rem, 1, rem, 0, ecLen - 1);
                rem[ecLen - 1] = 0;
                for (int j = 0; j < ecLen; j++)
                    rem[j] ^= GfMul(gen[j + 1], factor);
            }

            return rem;
        }

        private static byte GfPow(int e)
        {
            int x = 1;
            for (int i = 0; i < e; i++)
                x = GfMul((byte)x, 2);
            return (byte)x;
        }

        private static byte GfMul(byte a, byte b)
        {
            int x = a, y = b, r = 0;
            while (y != 0)
            {
                if ((y & 1) != 0)
                    r ^= x;
                x <<= 1;
                if ((x & 0x100) != 0)
                    x ^= 0x11D;
                y >>= 1;
            }

            return (byte)r;
        }

        private static void DrawFunctionPatterns(int version, bool[,] grid, bool[,] fn)
        {
            int n = grid.GetLength(0);
            for (int i = 0; i < n; i++)
            {
                Set(grid, fn, 6, i, i % 2 == 0);
                Set(grid, fn, i, 6, i % 2 == 0);
            }

            DrawFinder(grid, fn, 3, 3);
            DrawFinder(grid, fn, 3, n - 4);
            DrawFinder(grid, fn, n - 4, 3);

            var align = Align[version - 1];
            for (int a = 0; a < align.Length; a++)
            {
                for (int b = 0; b < align.Length; b++)
                {
                    bool nearFinder = (a == 0 && b == 0) || (a == 0 && b == align.Length - 1) || (a == align.Length - 1 && b == 0);
                    if (nearFinder)
                        continue;
                    for (int dy = -2; dy <= 2; dy++)
                    for (int dx = -2; dx <= 2; dx++)
                        Set(grid, fn, align[a] + dy, align[b] + dx, Math.Max(Math.Abs(dx), Math.Abs(dy)) != 1);
                }
            }

            // Reserves the format areas (drawn per mask) and sets the dark module.
            DrawFormat(0, grid, fn);
            Set(grid, fn, n - 8, 8, true);

            if (version >= 7)
            {
                int rem = version;
                for (int i = 0; i < 12; i++)
                    rem = (rem << 1) ^ ((rem >> 11) * 0x1F25);
                int bits = (version << 12) | rem;
                for (int i = 0; i < 18; i++)
                {
                    bool bit = ((bits >> i) & 1) != 0;
                    int a = n - 11 + i % 3, b = i / 3;
                    Set(grid, fn, a, b, bit);
                    Set(grid, fn, b, a, bit);
                }
            }
        }

        private static void DrawFinder(bool[,] grid, bool[,] fn, int cy, int cx)
        {
            int n = grid.GetLength(0);
            for (int dy = -4; dy <= 4; dy++)
            {
                for (int dx = -4; dx <= 4; dx++)
                {
                    int y = cy + dy, x = cx + dx;
                    if (y < 0 || x < 0 || y >= n || x >= n)
                        continue;
                    int d = Math.Max(Math.Abs(dx), Math.Abs(dy));
                    Set(grid, fn, y, x, d != 2 && d != 4);
                }
            }
        }

        private static void DrawFormat(int mask, bool[,] grid, bool[,] fn = null)
        {
            int n = grid.GetLength(0);
            int data = mask; // level M is 00
            int rem = data;
            for (int i = 0; i < 10; i++)
                rem = (rem << 1) ^ ((rem >> 9) * 0x537);
            int bits = ((data << 10) | rem) ^ 0x5412;
            for (int i = 0; i <= 5; i++)
                Put(grid, fn, i, 8, bits, i);
            Put(grid, fn, 7, 8, bits, 6);
            Put(grid, fn, 8, 8, bits, 7);
            Put(grid, fn, 8, 7, bits, 8);
            for (int i = 9; i < 15; i++)
                Put(grid, fn, 8, 14 - i, bits, i);
            for (int i = 0; i < 8; i++)
                Put(grid, fn, 8, n - 1 - i, bits, i);
            for (int i = 8; i < 15; i++)
                Put(grid, fn, n - 15 + i, 8, bits, i);
        }

        private static void Put(bool[,] grid, bool[,] fn, int y, int x, int bits, int i)
        {
            bool bit = ((bits >> i) & 1) != 0;
            if (fn != null)
                Set(grid, fn, y, x, bit);
            else
                grid[y, x] = bit;
        }

        private static void Set(bool[,] grid, bool[,] fn, int y, int x, bool dark)
        {
            grid[y, x] = dark;
            fn[y, x] = true;
        }

        private static void PlaceData(byte[] codewords, bool[,] grid, bool[,] fn)
        {
            int n = grid.GetLength(0);
            int bit = 0;
            int total = codewords.Length * 8;
            for (int right = n - 1; right >= 1; right -= 2)
            {
                if (right == 6)
                    right = 5;
                for (int vert = 0; vert < n; vert++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        int x = right - j;
                        bool upward = ((right + 1) & 2) == 0;
                        int y = upward ? n - 1 - vert : vert;
                        if (fn[y, x])
                            continue;
                        if (bit < total)
                            grid[y, x] = ((codewords[bit >> 3] >> (7 - (bit & 7))) & 1) != 0;
                        bit++;
                    }
                }
            }
        }

        private static void ApplyMask(int mask, bool[,] grid, bool[,] fn)
        {
            int n = grid.GetLength(0);
            for (int y = 0; y < n; y++)
            {
                for (int x = 0; x < n; x++)
                {
                    if (fn[y, x])
                        continue;
                    bool flip;
                    switch (mask)
                    {
                        case 0: flip = (x + y) % 2 == 0; break;
                        case 1: flip = y % 2 == 0; break;
                        case 2: flip = x % 3 == 0; break;
                        case 3: flip = (x + y) % 3 == 0; break;
                        case 4: flip = (x / 3 + y / 2) % 2 == 0; break;
                        case 5: flip = x * y % 2 + x * y % 3 == 0; break;
                        case 6: flip = (x * y % 2 + x * y % 3) % 2 == 0; break;
                        default: flip = ((x + y) % 2 + x * y % 3) % 2 == 0; break;
                    }

                    if (flip)
                        grid[y, x] = !grid[y, x];
                }
            }
        }

        private static int Penalty(bool[,] g)
        {
            int n = g.GetLength(0);
            int penalty = 0;
            int dark = 0;
            for (int a = 0; a < n; a++)
            {
                // Rule 1: runs of five or more same-coloured modules, in rows and in columns.
                int runRow = 1, runCol = 1;
                for (int b = 0; b < n; b++)
                {
                    if (g[a, b])
                        dark++;
                    if (b > 0)
                    {
                        runRow = g[a, b] == g[a, b - 1] ? runRow + 1 : 1;
                        runCol = g[b, a] == g[b - 1, a] ? runCol + 1 : 1;
                        if (runRow == 5) penalty += 3;
                        else if (runRow > 5) penalty++;
                        if (runCol == 5) penalty += 3;
                        else if (runCol > 5) penalty++;
                    }

                    // Rule 2: 2x2 blocks of one colour.
                    if (a > 0 && b > 0 && g[a, b] == g[a - 1, b] && g[a, b] == g[a, b - 1] && g[a, b] == g[a - 1, b - 1])
                        penalty += 3;

                    // Rule 3: the finder-like 1:1:3:1:1 pattern with four light modules beside it.
                    if (b + 10 < n)
                    {
                        if (FinderLike(i => g[a, b + i]))
                            penalty += 40;
                        if (FinderLike(i => g[b + i, a]))
                            penalty += 40;
                    }
                }
            }

            // Rule 4: how far the share of dark modules is from one half.
            int percent = dark * 100 / (n * n);
            penalty += Math.Abs(percent - 50) / 5 * 10;
            return penalty;
        }

        private static bool FinderLike(Func<int, bool> at)
        {
            bool core = at(0) && !at(1) && at(2) && at(3) && at(4) && !at(5) && at(6);
            if (core && !at(7) && !at(8) && !at(9) && !at(10))
                return true;
            bool core2 = at(4) && !at(5) && at(6) && at(7) && at(8) && !at(9) && at(10);
            return core2 && !at(0) && !at(1) && !at(2) && !at(3);
        }
    }
}
