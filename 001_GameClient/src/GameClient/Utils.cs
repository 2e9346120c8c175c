/*
 * Extension helpers for splitting strings into typed arrays, for zlib-format compression and
 * decompression of strings and byte arrays, and for reading the current region code. Compress
 * wraps raw Deflate output in a two-byte zlib header and a big-endian Adler-32 trailer. The
 * Decompress methods skip the header and inflate the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Google.Protobuf;
using System.Linq;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Globalization;
using UnityEngine;
namespace GameClient
{
    public static class Utils
	{
        /// <summary>
        /// 按第一个字符split字符串，单符号的版本
        /// </summary>
        public static T[] Str2Arr<T>(this string str, Func<string, T> func, char splitChar = ',')
        {
            // Each piece goes through func: "1,2,3" with int.Parse gives {1,2,3}, while an empty
            // string gives a single empty piece.
            return str.Split(splitChar).Select(func).ToArray();
        }
        public static byte[] Compress(string content, CompressionLevel? compressionLevel = null)
        {
            using (var resultStream = new MemoryStream())
            {
                // 0x78 is the zlib method byte. The second byte is the level flag chosen below,
                // with 0x9C when no level is passed.
                resultStream.WriteByte(0x78);
                switch (compressionLevel)
                {
                    case CompressionLevel.NoCompression:
                        resultStream.WriteByte(0x01);
                        break;
                    case CompressionLevel.Fastest:
                        resultStream.WriteByte(0x01);
                        break;
                    case CompressionLevel.Optimal:
                        resultStream.WriteByte(0xDA);
                        break;
                    default:
                        resultStream.WriteByte(0x9C);
                        break;
                }

                var buffer = Encoding.UTF8.GetBytes(content);
                // leaveOpen is true, so disposing the Deflate stream flushes its final block
                // without closing resultStream, which still has to take the trailer.
                using (var compressionStream = compressionLevel.HasValue ? new DeflateStream(resultStream, compressionLevel.Value, true) : new DeflateStream(resultStream, CompressionMode.Compress, true))
                {
                    compressionStream.Write(buffer, 0, buffer.Length);
                }

                uint s1 = 1;
                uint s2 = 0;
                foreach (var b in buffer)
                {
                    // This is Adler-32 over the uncompressed bytes; reducing mod 65521 at every
                    // step keeps both sums small. For the single byte 0x61 (97), s1 and s2 both
                    // end at 98, so the trailer is 00 62 00 62.
                    s1 = (s1 + b) % 65521;
                    s2 = (s2 + s1) % 65521;
                }

                // The checksum is written big-endian, with the s2 sum first.
                resultStream.WriteByte((byte)(s2 >> 8));
                resultStream.WriteByte((byte)s2);
                resultStream.WriteByte((byte)(s1 >> 8));
                resultStream.WriteByte((byte)s1);

                return resultStream.ToArray();
            }
        }

        /// <summary>
        /// 压缩二进制
        /// </summary>
        public static byte[] Compress(this byte[] data, CompressionLevel? compressionLevel = null)
        {
            // Same layout as the string overload, applied directly to raw bytes with no text
            // encoding.
            using (var resultStream = new MemoryStream())
            {
                resultStream.WriteByte(0x78);
                switch (compressionLevel)
                {
                    case CompressionLevel.NoCompression:
                        resultStream.WriteByte(0x01);
                        break;
                    case CompressionLevel.Fastest:
                        resultStream.WriteByte(0x01);
                        break;
                    case CompressionLevel.Optimal:
                        resultStream.WriteByte(0xDA);
                        break;
                    default:
                        resultStream.WriteByte(0x9C);
                        break;
                }
                using (var compressionStream = compressionLevel.HasValue ? new DeflateStream(resultStream, compressionLevel.Value, true) : new DeflateStream(resultStream, CompressionMode.Compress, true))
                {
                    compressionStream.Write(data, 0, data.Length);
                }

                uint s1 = 1;
                uint s2 = 0;
                foreach (var b in data)
                {
                    s1 = (s1 + b) % 65521;
                    s2 = (s2 + s1) % 65521;
                }


                resultStream.WriteByte((byte)(s2 >> 8));
                resultStream.WriteByte((byte)s2);
                resultStream.WriteByte((byte)(s1 >> 8));
                resultStream.WriteByte((byte)s1);

                return resultStream.ToArray();
            }
        }

        /// <summary>
        /// 解压一个字符串
        /// </summary>
        public static string Decompress(byte[] data)
        {
            var inputStream = new MemoryStream(data);
            // Skips the two header bytes so DeflateStream sees raw Deflate data; the four trailer
            // bytes are not checked here.
            inputStream.Seek(2, SeekOrigin.Begin);
            byte[] result;

            using (MemoryStream outputStream = new MemoryStream())
            {
                // Disposing the Deflate stream also closes inputStream.
                using (var compressionStream = new DeflateStream(inputStream, CompressionMode.Decompress)) compressionStream.CopyTo(outputStream);
                result = outputStream.ToArray();
            }

            // The inflated bytes are read as UTF-8, matching the string overload of Compress.
            return Encoding.UTF8.GetString(result);
        }

        /// <summary>
        /// 解压二进制
        /// </summary>
        public static byte[] DecompressBytes(this byte[] data)
        {
            var inputStream = new MemoryStream(data);
            // Same header skip as Decompress, but returns the inflated bytes without decoding them
            // as text.
            inputStream.Seek(2, SeekOrigin.Begin);
            byte[] result;

            using (MemoryStream outputStream = new MemoryStream())
            {
                using (var compressionStream = new DeflateStream(inputStream, CompressionMode.Decompress)) compressionStream.CopyTo(outputStream);
                result = outputStream.ToArray();
            }

            return result;
        }

        public static string GetCurTwoISO()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
