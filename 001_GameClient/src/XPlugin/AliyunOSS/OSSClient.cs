namespace AliyunOSS
{
    /// <summary>
    /// Builds the address of a file published to the object-storage CDN:
    /// Root + version + "/" + dir + "/" + file. Root defaults to the client config's CDN root
    /// (GameClient.ClientConfig.MinIORoot), so both CDN kinds point where the settings say.
    /// </summary>
    public static class OSSClient
    {
        private static string root;

        public static string Root
        {
            get => root ?? GameClient.ClientConfig.MinIORoot;
            set => root = value;
        }

        public static string GetFileUrl(string version, string dir, string file)
        {
            string url = Root ?? "";
            if (url.Length > 0 && !url.EndsWith("/"))
                url += "/";
            url += version;
            if (!string.IsNullOrEmpty(dir))
                url += "/" + dir.Trim('/');
            return url + "/" + file;
        }
    }
}
