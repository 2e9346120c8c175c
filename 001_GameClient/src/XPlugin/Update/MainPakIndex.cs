/*
 * Serializable record of a full-package update: version code, download URL and notice text, with
 * defaults used by the parameterless constructor.
 */
using System;

using XPlugin.Data.Json;

namespace XPlugin.Update
{
    [Serializable]
    internal class MainPakIndex
    {
        public int Version = 10000;
        public string URL = "http://192.168.0.1/MainDownload/110.apk";
        public string Info = "默认整包更新公告";

        public MainPakIndex() { }
        public MainPakIndex(int versionCode, JObject jobj)
        {
            // Version falls back to the given versionCode when the JSON lacks it.
            Version = jobj["Version"].OptInt(versionCode);
            Info = jobj["Info"].OptString();
            URL = jobj["URL"].OptString();
        }
    }

}
