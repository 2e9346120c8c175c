using System;
using System.Collections;
using System.IO;
using UnityEngine;
using XPlugin.Http;
using Object = UnityEngine.Object;

namespace XPlugin.Update
{
    /// <summary>
    /// Loads game assets: from Resources first, then from every loaded asset bundle (updated
    /// content), by the same path. A missing asset gives null.
    /// Web assets (LoadAsset/LoadAssetAsync/SaveAsset) keep a local copy: the file at localPath is
    /// read when it exists, else url is downloaded; SaveAsset writes the downloaded bytes there.
    /// </summary>
    public static class UResources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (string.IsNullOrEmpty(path))
                return null;
            var res = Resources.Load<T>(path);
            if (res != null)
                return res;
            foreach (var bundle in AssetBundle.GetAllLoadedAssetBundles())
            {
                if (bundle == null)
                    continue;
                res = bundle.LoadAsset<T>(path);
                if (res != null)
                    return res;
            }

            return null;
        }

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        /// <summary>
        /// Loads as Load does and hands the asset (or null) to onDone.
        /// </summary>
        public static void LoadAsync<T>(string path, Action<T> onDone) where T : Object
        {
            var res = Load<T>(path);
            onDone?.Invoke(res);
        }

        /// <summary>
        /// Reads the local copy at localPath when it exists, else downloads url; waits for the
        /// result.
        /// </summary>
        public static WWW LoadAsset(string localPath, string url)
        {
            var www = new WWW(SourceOf(localPath, url));
            while (!www.isDone)
                System.Threading.Thread.Sleep(1);
            return www;
        }

        public static void LoadAssetAsync(string localPath, string url, Action<WWW> onDone)
        {
            var www = new WWW(SourceOf(localPath, url));
            HttpManager.Runner.StartCoroutine(WaitFor(www, onDone));
        }

        /// <summary>
        /// Keeps the downloaded bytes as the local copy at localPath (its folder is created).
        /// </summary>
        public static void SaveAsset(string localPath, string url, WWW www)
        {
            if (www == null || !string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(localPath))
                return;
            try
            {
                var dir = Path.GetDirectoryName(localPath);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllBytes(localPath, www.bytes);
            }
            catch (Exception e)
            {
                Debug.LogWarning("[UResources] 保存失败 " + url + " -> " + localPath + ": " + e.Message);
            }
        }

        private static string SourceOf(string localPath, string url)
        {
            if (!string.IsNullOrEmpty(localPath) && File.Exists(localPath))
                return "file://" + localPath;
            return url;
        }

        private static IEnumerator WaitFor(WWW www, Action<WWW> onDone)
        {
            while (!www.isDone)
                yield return null;
            onDone?.Invoke(www);
        }
    }
}
