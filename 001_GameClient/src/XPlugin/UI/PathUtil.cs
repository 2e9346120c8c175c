/*
 * Turns a file path into a Resources.Load-style path. The result is relative to the nearest
 * enclosing folder whose name ends in Resources, with the extension dropped unless withExt is set.
 */
using System;
using System.IO;

namespace XPlugin.UI
{
    public static class PathUtil
    {
        /// <summary>
        /// 获取在Resources文件夹下的相对路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="withExt">是否包含后缀</param>
        /// <returns></returns>
        public static string GetResourcePath(string path, bool withExt = false)
        {
            var dirPath = path;
            // Walks up at most 100 parent directories and returns null when it reaches the root
            // first.
            for (int i = 0; i < 100; ++i)
            {
                dirPath = Path.GetDirectoryName(dirPath);
                if (dirPath == null)
                {
                    return null;
                }
                if (dirPath.EndsWith("Resources"))
                {
                    break;
                }
                if (dirPath == Path.GetPathRoot(path))
                {
                    return null;
                }
            }
            dirPath = dirPath.Replace("\\", "/");

            // The prefix is matched with forward slashes. Example:
            // Assets/Game/Resources/UI/icon.png yields UI/icon, or UI/icon.png when withExt is
            // true.
            var fullPath = path.Replace(dirPath + "/", "");
            if (!withExt)
            {
                fullPath = fullPath.Remove(fullPath.LastIndexOf("."));
            }

            return fullPath;
        }
    }
}
