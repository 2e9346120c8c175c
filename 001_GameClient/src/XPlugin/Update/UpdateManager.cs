using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Http;
using XPlugin.Request;

namespace XPlugin.Update
{
    /// <summary>
    /// Asks the update server whether a newer main package or a patch exists.
    /// CheckUpdate posts the caller's form plus "versionCode" (the installed main version) and
    /// "patchVersionCode" (the last patch installed for it). The answer is an HttpResp object
    /// whose "R" is
    /// <code>{"Main": {"Version": 10002, "URL": "...", "Info": "..."},
    ///  "Patch": {"Version": 3, "URL": "...", "Info": "...", "Size": 1.5, "MD5": "..."}}</code>
    /// (either part may be absent). A main Version above versionCode is a main update
    /// (OnFindMainUpdate; GoToMainUpdate opens its URL); else a patch Version above
    /// PatchVersionCode is a patch (OnFindPatchUpdate; GotoPatchUpdate downloads it, checks its MD5
    /// when given, records the new PatchVersionCode and then reports OnPassUpdate); else
    /// OnPassUpdate. A failed request or an error answer gives OnError.
    /// </summary>
    public class UpdateManager
    {
        private static UpdateManager ins;

        public static UpdateManager Ins => ins ?? (ins = new UpdateManager());

        /// <summary>
        /// The main camera's zoom, kept here so it survives a scene reload.
        /// </summary>
        public static float CameraSize;

        public int VersionCode { get; private set; }

        /// <summary>
        /// The last patch installed over VersionCode; 0 when none.
        /// </summary>
        public int PatchVersionCode { get; private set; }

        private MainPakIndex mainIndex;
        private PatchIndex patchIndex;
        private IUpdateListener listener;

        public void Init(int versionCode)
        {
            VersionCode = versionCode;
            PatchVersionCode = PlayerPrefs.GetInt(PatchKey);
        }

        private string PatchKey => "XPlugin.Update.PatchVersionCode." + VersionCode;

        public static string PatchFolder => Application.persistentDataPath + "/Patch/";

        public void CheckUpdate(string url, JObject form, IUpdateListener listener)
        {
            this.listener = listener;
            form = form ?? new JObject();
            form["versionCode"] = VersionCode;
            form["patchVersionCode"] = PatchVersionCode;
            HttpManager.SimplePost(url, form, null, (error, www) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    listener?.OnError(error);
                    return;
                }

                HttpResp resp;
                try
                {
                    resp = new HttpResp(JObject.Parse(www.downloadHandler.text));
                }
                catch (JsonException e)
                {
                    listener?.OnError(e.Message);
                    return;
                }

                if (!resp.Success)
                {
                    listener?.OnError(resp.Error);
                    return;
                }

                OnAnswer(resp.Ret.OptObject());
            });
        }

        private void OnAnswer(JObject ret)
        {
            mainIndex = null;
            patchIndex = null;
            var main = ret["Main"].OptObject(null);
            var patch = ret["Patch"].OptObject(null);
            if (main != null && main["Version"].OptInt(0) > VersionCode)
            {
                mainIndex = new MainPakIndex(VersionCode, main);
                listener?.OnFindMainUpdate(mainIndex.Info);
            }
            else if (patch != null && patch["Version"].OptInt(0) > PatchVersionCode)
            {
                patchIndex = new PatchIndex(patch);
                listener?.OnFindPatchUpdate(patchIndex.Info, patchIndex.Size);
            }
            else
            {
                listener?.OnPassUpdate();
            }
        }

        /// <summary>
        /// Opens the new main package's page.
        /// </summary>
        public void GoToMainUpdate()
        {
            if (mainIndex != null && !string.IsNullOrEmpty(mainIndex.URL))
                Application.OpenURL(mainIndex.URL);
        }

        /// <summary>
        /// Downloads the patch found by CheckUpdate into PatchFolder.
        /// </summary>
        public void GotoPatchUpdate()
        {
            var patch = patchIndex;
            var l = listener;
            if (patch == null)
                return;
            if (string.IsNullOrEmpty(patch.URL))
            {
                l?.OnPatchDownloadFail("Patch has no URL");
                return;
            }

            string name = "patch_" + patch.Version;
            HttpManager.Get(patch.URL, (error, www) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    l?.OnPatchDownloadFail(error);
                    return;
                }

                byte[] data = www.downloadHandler.data;
                l?.OnPatchDownloadFinish();
                l?.OnVerifyStart();
                if (!string.IsNullOrEmpty(patch.MD5) && !string.Equals(Md5(data), patch.MD5, StringComparison.OrdinalIgnoreCase))
                {
                    l?.OnVerifyFail();
                    return;
                }

                try
                {
                    Directory.CreateDirectory(PatchFolder);
                    File.WriteAllBytes(PatchFolder + name, data);
                }
                catch (Exception e)
                {
                    l?.OnError(e.Message);
                    return;
                }

                l?.OnVerifySuccess();
                PatchVersionCode = patch.Version;
                PlayerPrefs.SetInt(PatchKey, PatchVersionCode);
                patchIndex = null;
                l?.OnPassUpdate();
            }, progress => l?.OnPatchDownloadProgress(name, progress, 1, 1));
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        private class PatchIndex
        {
            public readonly int Version;
            public readonly string URL;
            public readonly string Info;
            public readonly float Size;
            public readonly string MD5;

            public PatchIndex(JObject json)
            {
                Version = json["Version"].OptInt(0);
                URL = json["URL"].OptString();
                Info = json["Info"].OptString();
                Size = json["Size"].OptFloat(0f);
                MD5 = json["MD5"].OptString();
            }
        }
    }
}
