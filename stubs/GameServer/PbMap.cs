// Save payloads of the game server stand-in: the client uploads zlib'd Auth.PbData messages whose
// map field holds one zlib'd entry per module, and only the modules that changed. They are merged
// here entry by entry (module bytes stay opaque), so a download gives back everything saved.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
    public class PbMap
    {
        public int Field = 1;
        public SortedDictionary<string, byte[]> Entries = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);

        /// <summary>Reads a serialized message: each length-delimited field that is a {1:key,2:value} entry.</summary>
        public static PbMap Parse(byte[] msg)
        {
            var m = new PbMap();
            int pos = 0;
            while (pos < msg.Length)
            {
                ulong tag = Varint(msg, ref pos);
                int wire = (int)(tag & 7);
                if (wire == 2)
                {
                    int len = (int)Varint(msg, ref pos);
                    var sub = new byte[len];
                    Array.Copy(msg, pos, sub, 0, len);
                    pos += len;
                    if (TryEntry(sub, out var key, out var value))
                    {
                        m.Field = (int)(tag >> 3);
                        m.Entries[key] = value;
                    }
                }
                else if (wire == 0) Varint(msg, ref pos);
                else if (wire == 1) pos += 8;
                else if (wire == 5) pos += 4;
                else throw new InvalidDataException("bad wire type");
            }
            return m;
        }

        static bool TryEntry(byte[] e, out string key, out byte[] value)
        {
            key = ""; value = new byte[0];
            try
            {
                int pos = 0;
                while (pos < e.Length)
                {
                    ulong tag = Varint(e, ref pos);
                    if ((tag & 7) != 2) return false;
                    int len = (int)Varint(e, ref pos);
                    var b = new byte[len];
                    Array.Copy(e, pos, b, 0, len);
                    pos += len;
                    if (tag >> 3 == 1) key = System.Text.Encoding.UTF8.GetString(b);
                    else if (tag >> 3 == 2) value = b;
                    else return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] ToBytes()
        {
            var o = new MemoryStream();
            foreach (var kv in Entries)
            {
                var k = System.Text.Encoding.UTF8.GetBytes(kv.Key);
                var e = new MemoryStream();
                e.WriteByte(0x0A); WriteVarint(e, (ulong)k.Length); e.Write(k, 0, k.Length);
                e.WriteByte(0x12); WriteVarint(e, (ulong)kv.Value.Length); e.Write(kv.Value, 0, kv.Value.Length);
                var eb = e.ToArray();
                WriteVarint(o, ((ulong)Field << 3) | 2);
                WriteVarint(o, (ulong)eb.Length);
                o.Write(eb, 0, eb.Length);
            }
            return o.ToArray();
        }

        /// <summary>Merges an uploaded zlib'd message into the stored one (kind = GameData, Home...).</summary>
        public static void MergeUpload(int uid, string kind, byte[] zipped)
        {
            var stored = Load(uid, kind);
            var upload = Parse(Zip.Inflate(zipped));
            foreach (var kv in upload.Entries) stored.Entries[kv.Key] = kv.Value;
            if (upload.Entries.Count > 0) stored.Field = upload.Field;
            Store.WriteBlob(uid, kind, stored.ToBytes());
        }

        public static PbMap Load(int uid, string kind)
        {
            var raw = Store.ReadBlob(uid, kind);
            return raw == null ? new PbMap() : Parse(raw);
        }

        /// <summary>The stored message, zlib'd as the client's Utils.DecompressBytes expects.</summary>
        public static byte[] Download(int uid, string kind)
        {
            return Zip.Deflate(Load(uid, kind).ToBytes());
        }

        static ulong Varint(byte[] b, ref int pos)
        {
            ulong r = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte x = b[pos++];
                r |= (ulong)(x & 0x7F) << shift;
                if ((x & 0x80) == 0) return r;
            }
        }

        /// <summary>The value of a varint field of a serialized message (0 when absent).</summary>
        public static ulong VarintField(byte[] msg, int field)
        {
            ulong value = 0;
            int pos = 0;
            while (pos < msg.Length)
            {
                ulong tag = Varint(msg, ref pos);
                int wire = (int)(tag & 7);
                if (wire == 0)
                {
                    ulong v = Varint(msg, ref pos);
                    if ((int)(tag >> 3) == field) value = v;
                }
                else if (wire == 2)
                {
                    // The length is read first: "pos += Varint(ref pos)" would add it to pos before the read.
                    int len = (int)Varint(msg, ref pos);
                    pos += len;
                }
                else if (wire == 1) pos += 8;
                else if (wire == 5) pos += 4;
                else throw new InvalidDataException("bad wire type");
            }
            return value;
        }

        static void WriteVarint(Stream s, ulong v)
        {
            while (v >= 0x80) { s.WriteByte((byte)(v | 0x80)); v >>= 7; }
            s.WriteByte((byte)v);
        }
    }
}
