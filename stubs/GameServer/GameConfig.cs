// The client's config DB (Assets/_Client/sources/Data.json), read by the server stand-in for the
// few numbers a server owns (pass rewards, VIP thresholds, daily VIP exp, contest topics). A table
// may be {"columns":[...],"rows":[[...]]}, an array whose first row is the header, or an array of
// objects. Without the file those features use plain defaults.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class GameConfig
    {
        static JsonObject db;

        public static void Load(string file)
        {
            if (file == null)
            {
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                {
                    var f = Path.Combine(d.FullName, "Assets", "_Client", "sources", "Data.json");
                    if (File.Exists(f)) { file = f; break; }
                }
            }
            if (file == null || !File.Exists(file)) { Console.WriteLine("GameServer: no config DB, using defaults"); return; }
            try
            {
                db = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
                Console.WriteLine("GameServer: config DB " + file);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: config DB unreadable: " + e.Message);
            }
        }

        public static List<Dictionary<string, JsonNode>> Table(string name)
        {
            var rows = new List<Dictionary<string, JsonNode>>();
            var t = db?[name];
            JsonArray header = null, data = null;
            if (t is JsonObject o)
            {
                header = (o["columns"] ?? o["cols"] ?? o["header"]) as JsonArray;
                data = (o["rows"] ?? o["data"]) as JsonArray;
            }
            else if (t is JsonArray a && a.Count > 0)
            {
                if (a[0] is JsonObject)
                {
                    foreach (var r in a.OfType<JsonObject>())
                        rows.Add(r.ToDictionary(kv => kv.Key, kv => kv.Value));
                    return rows;
                }
                header = a[0] as JsonArray;
                data = new JsonArray(a.Skip(1).Select(x => x?.DeepClone()).ToArray());
            }
            if (header == null || data == null) return rows;
            foreach (var r in data.OfType<JsonArray>())
            {
                var d = new Dictionary<string, JsonNode>();
                for (int i = 0; i < header.Count && i < r.Count; i++) d[header[i]?.ToString() ?? ""] = r[i];
                d["#"] = r;
                rows.Add(d);
            }
            return rows;
        }

        public static int Int(Dictionary<string, JsonNode> row, string col, int def = 0)
        {
            if (!row.TryGetValue(col, out var v) || v == null) return def;
            return int.TryParse(v.ToString(), out var i) ? i : def;
        }

        /// <summary>All integers in a cell such as "1001|1002" or [1001,1002].</summary>
        public static List<int> Ints(Dictionary<string, JsonNode> row, string col)
        {
            var r = new List<int>();
            if (!row.TryGetValue(col, out var v) || v == null) return r;
            foreach (var part in v.ToString().Split(new[] { '|', ',', '#', ';', '[', ']', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                if (int.TryParse(part, out var i)) r.Add(i);
            return r;
        }

        public static string SpecialValue(string key)
        {
            foreach (var r in Table("SpecialValue"))
                if (r.TryGetValue("Key", out var k) && k?.ToString() == key)
                    return r.TryGetValue("Value", out var v) ? v?.ToString() : null;
            return null;
        }
    }
}
