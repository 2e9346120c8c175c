using System.IO;
using UnityEngine;
using UnityEngine.Events;
using XPlugin.Http;

namespace XPlugin.Cache
{
    /// <summary>
    /// Web images kept on disk: DownLoad hands back the image for a URL, read from the cache file
    /// named by key under CacheDir when one exists, else downloaded and then saved there. Nothing
    /// is called back when the download fails or the bytes are not an image.
    /// </summary>
    public class CacheImage
    {
        private static CacheImage ins;

        public static CacheImage Cache()
        {
            return ins ?? (ins = new CacheImage());
        }

        public static string CacheDir => Application.persistentDataPath + "/ImageCache/";

        public void DownLoad(string url, string key, UnityAction<Texture2D> onDone)
        {
            string file = CacheDir + key;
            if (File.Exists(file))
            {
                var cached = ToTexture(File.ReadAllBytes(file));
                if (cached != null)
                {
                    onDone?.Invoke(cached);
                    return;
                }
            }

            HttpManager.Get(url, (error, www) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    Debug.LogWarning("[CacheImage] " + url + ": " + error);
                    return;
                }

                byte[] data = www.downloadHandler.data;
                var texture = ToTexture(data);
                if (texture == null)
                    return;
                try
                {
                    Directory.CreateDirectory(CacheDir);
                    File.WriteAllBytes(file, data);
                }
                catch (IOException e)
                {
                    Debug.LogWarning("[CacheImage] " + e.Message);
                }

                onDone?.Invoke(texture);
            });
        }

        private static Texture2D ToTexture(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(data) ? texture : null;
        }
    }
}
