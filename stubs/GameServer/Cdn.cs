// The CDN part of the game server stand-in (ClientConfig.MinIORoot + version + ...): the hot-fix
// assembly with its MD5 list (HotFix/IOS/HotFixMd5.txt, HotFix/IOS/HotFix.dll.bytes) and the asset
// bundles with theirs (IOS/IOSMD5.txt, IOS/<key>). Files come from --cdn DIR when present there; the
// hot-fix assembly may also be named by --hotfix; a bundle with no file is a small placeholder (the
// engine stand-in reads the repo's assets folder). MD5 lists are computed from what is served.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public static class Cdn
    {
        public static readonly string[] BundleKeys = { "main1", "island1", "homestar", "hotfix", "comic", "home1", "main2_home2", "localize_data" };

        public static Reply Get(string path)
        {
            path = Uri.UnescapeDataString(path);
            int h = path.LastIndexOf("HotFix/IOS/", StringComparison.Ordinal);
            if (h >= 0)
            {
                var name = path.Substring(h + "HotFix/IOS/".Length);
                if (name == "HotFixMd5.txt")
                {
                    var dll = HotFix("HotFix.dll.bytes");
                    return dll == null ? Reply.NotFound() : Text("HotFix:" + Md5(dll) + "\n");
                }
                var data = HotFix(name);
                return data == null ? Reply.NotFound() : Reply.File(data, "application/octet-stream");
            }
            int i = path.LastIndexOf("IOS/", StringComparison.Ordinal);
            if (i >= 0)
            {
                var name = path.Substring(i + 4);
                if (name == "IOSMD5.txt")
                    return Text(string.Concat(Bundles().Select(k => k + ":" + Md5(Bundle(k)) + "\n")));
                var data = Bundle(name);
                return data == null ? Reply.NotFound() : Reply.File(data, "application/octet-stream");
            }
            Console.WriteLine("[server] unknown file " + path);
            return Reply.NotFound();
        }

        static Reply Text(string s) => Reply.File(Encoding.UTF8.GetBytes(s), "text/plain");

        static string Local(string rel)
        {
            if (Program.CdnDir == null || rel.Contains("..")) return null;
            var f = Path.Combine(Program.CdnDir, rel);
            return File.Exists(f) ? f : null;
        }

        static byte[] HotFix(string name)
        {
            var f = Local(Path.Combine("HotFix", "IOS", name));
            if (f == null && name == "HotFix.dll.bytes") f = Program.HotFixFile ?? BuiltHotFix();
            return f == null || !File.Exists(f) ? null : File.ReadAllBytes(f);
        }

        /// <summary>The newest HotFix.dll under 002_UI/bin of the repo the server runs in.</summary>
        static string BuiltHotFix()
        {
            for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            {
                var bin = Path.Combine(d.FullName, "002_UI", "bin");
                if (Directory.Exists(bin))
                    return Directory.GetFiles(bin, "HotFix.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
            }
            return null;
        }

        static IEnumerable<string> Bundles()
        {
            var keys = new List<string>(BundleKeys);
            var dir = Program.CdnDir == null ? null : Path.Combine(Program.CdnDir, "IOS");
            if (dir != null && Directory.Exists(dir))
                keys.AddRange(Directory.GetFiles(dir).Select(Path.GetFileName).Where(n => n != "IOSMD5.txt" && !keys.Contains(n)));
            return keys;
        }

        static byte[] Bundle(string key)
        {
            if (key.Contains('/')) return null;
            var f = Local(Path.Combine("IOS", key));
            if (f != null) return File.ReadAllBytes(f);
            return BundleKeys.Contains(key) ? Encoding.UTF8.GetBytes("placeholder asset bundle: " + key + "\n") : null;
        }

        static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
        }
    }
}
