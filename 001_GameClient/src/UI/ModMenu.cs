/*
 * Root UI module that boots the client and gates dialogs. Start sets the language, creates the
 * client, waits until GetAssetBundleFromDic(7) returns a bundle and loads texts. It then
 * initialises the client, and its callback loads the tile scene, checks the client version, logs
 * in and checks for hot updates. Cover and Overlay hide hint arrows first. While canShowDialog is
 * off, which is switched through ChangeCanShowDialogEvent, Overlay and OverlayHotFix drop any
 * group without a whitelisted name. As the update listener, it tracks a found patch in hasPatch
 * and restarts the game once the update passes.
 */
using FX;
using GameClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Localization;
using XPlugin.Security;
using XPlugin.Update;
using XUI;

namespace UI
{
    public class ModMenu : UIMod<ModMenu>, IUpdateListener
    {
        /// <summary>
        /// Languages accepted from the system setting when no language is saved. SupportLangs
        /// returns a new List copy on each get.
        /// </summary>
        private HashSet<LanguageEnum> supportLangs = new HashSet<LanguageEnum>()
        {
            LanguageEnum.en,
            LanguageEnum.fr,
            LanguageEnum.de,
            LanguageEnum.zh,
            LanguageEnum.zht,
            LanguageEnum.jp,
            LanguageEnum.ko,
            LanguageEnum.it,
            LanguageEnum.es,
            LanguageEnum.pt
        };
        public List<LanguageEnum> SupportLangs
        {
            get { return supportLangs.ToList(); }
        }
        public GameObject goLoading;
        /// <summary>
        /// Timestamp of the last passed update check, shared across instances. A value of 0 means
        /// no check has passed yet, which also keeps OnApplicationPause from checking.
        /// </summary>
        static private long passUpdateTime = 0;
        static public ClientEvent ChangeCanShowDialogEvent = new ClientEvent();
        /// <summary>
        /// Switched through ChangeCanShowDialogEvent. While it is false, only whitelisted panels
        /// can be overlaid.
        /// </summary>
        private bool canShowDialog = true;

        /// <summary>
        /// 白名单 没在白名单里的不能弹出
        /// </summary>
        private readonly HashSet<string> ShowDialogWhiteList = new HashSet<string>()
        {
            "UI/SubisLand/SubIslandOutDialog",
            "UI/MergeForest/LoadingDialog"
        };
        IEnumerator Start()
        {
            LanguageInit();
            Client.Create();
            Client.Ins.Update = Client.Ins.gameObject.AddComponent<ModUpdate>();
            Debug.Log("ModUpdate is Initiazing...");
            // Polls every 0.5 seconds until the bundle is available; startup does not continue
            // before then.
            while (Client.Ins.Update.GetAssetBundleFromDic(7) == null)
            {
                yield return new WaitForSeconds(0.5f);
            }
            Debug.Log("ModUpdate initiazed, data is ready.");
            // Texts are loaded only on a fresh start, not when Client.IsReload is set.
            if (!Client.IsReload)
            {
                LString.Load_ScriptText();
                LString.Load_UIPrefabText();
            }

            UpdateManager.Ins.Init(Client.Ins.Config.VersionCode);
            LoadingDialog.OnShow();
            Client.Ins.Init(delegate (Exception e)
           {
               SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("TileScene", LoadingScene.TileScene);
               if (LoadingDialog.IsNewDevice)
               {
                   StatEvent.First_Time_Start.Trigger("level_first_main", 1);
               }
               if (goLoading != null)
               {
                   goLoading.SetActive(false);
               }
               Client.Ins.NewNetWork.CheckClientUpdate(() =>
               {
                   Client.Ins.QuickLogin();
                   CheckUpdateIfNeed();
               });
               // The dialog gate listener is registered only after client init completes, and it
               // is removed in OnDestroy.
               ChangeCanShowDialogEvent.Register(ChangeCanShowDialog);
           }
             );

            NodeSingleton<Game.UtilityNode>.Ins.InitGM();
        }
        void LanguageInit()
        {
            LanguageEnum langType = 0;
            // Resolution order is the saved 'lang' value (parsed ignoring case), then the system
            // language if it is in supportLangs, then English. For example, nothing saved on a
            // Korean system gives ko, and an unsupported system language gives en.
            Enum.TryParse(PlayerPrefsAES.GetString("lang"), true, out langType);
            //文件中没有保存语言，使用系统语言
            if (langType == LanguageEnum.unkonwn && supportLangs.Contains(Localization.SystemLang))
            {
                langType = Localization.SystemLang;
            }
            //系统语言也不支持，默认显示英文
            Debug.Log("到这里使用的语言是" + langType);
            if (langType == LanguageEnum.unkonwn)
            {
                langType =  LanguageEnum.en;
                Debug.Log("默认设置为英文");
            }
            //保存初始化语言
            SaveInitialLanguage(langType);
            Localization.Init(langType);
        }

        /// <summary>
        /// 保存初始语言
        /// </summary>
        /// <param name="lang"></param>
        private void SaveInitialLanguage(LanguageEnum lang)
        {
            // Writes only when no language is saved yet, so a choice stored by ChangeLanguage is
            // kept.
            LanguageEnum langType = 0;
            Enum.TryParse(PlayerPrefsAES.GetString("lang"), true, out langType);
            if (langType == LanguageEnum.unkonwn)
            {
                PlayerPrefsAES.SetString("lang", lang.ToString());
            }
        }
        public void ChangeLanguage(LanguageEnum lang)
        {
            // Saves the choice, clears the loaded dictionary and reloads every text set for the
            // new language.
            PlayerPrefsAES.SetString("lang", lang.ToString());
            LocalizedDict.Ins.Dict.Clear();
            Localization.Init(lang);
            LString.Load_PellatiaText();
            LString.Load_ScriptText();
            LString.Load_UIPrefabText();
        }

        //检查更新
        public void CheckUpdateIfNeed()
        {
            long curTimestamp = TimeUtil.Timestamp;
            // Throttled: nothing is sent within 60*60*3 = 10800 of the last passed check. For
            // example, after a pass at 1000, a call at 5000 returns and one at 12000 checks. With
            // passUpdateTime at 0, any current timestamp above 10800 goes through.
            if (curTimestamp - passUpdateTime <= 60 * 60 * 3)
            {
                return;
            }

            JObject form = new JObject();
            form["appId"] = Client.Ins.Config.XGameAppID;
            form["pkgType"] = Client.Ins.Native.GetPkgType();
            form["udid"] = Client.Ins.Native.GetDeviceID();

            // Results come back through the IUpdateListener methods below, since this module is
            // passed as the listener.
            UpdateManager.Ins.CheckUpdate(Client.Ins.Config.CheckUpdateURL, form, this);

        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            LocalizedDict.UnLoad();
            ChangeCanShowDialogEvent.Remove(ChangeCanShowDialog);
        }

        public override XUI.UIGroup Cover(IEnumerable<string> names, bool destroyBefore = false, params object[] args)
        {
            // Every Cover hides the task tip and the hint arrow before the base call.
            EffectManager.Ins.HideTaskTip();
            MergeForestGameModule.EventHideHintArrow?.Trigger();
            return base.Cover(names, destroyBefore, args);
        }

        public override XUI.UIGroup Overlay(IEnumerable<string> names, params object[] args)
        {
            // The hint arrow is hidden only when MergeForest exists. While canShowDialog is false,
            // one whitelisted name lets the whole group through; otherwise the names are logged
            // and null is returned, so callers get no UIGroup. For example, ActivityDialog is
            // dropped while LoadingDialog still opens.
            if (Client.Ins.MergeForest != null) MergeForestGameModule.EventHideHintArrow?.Trigger();
            if (!canShowDialog)
            {
                var notSkip = false;
                var allPanelName = "";
                foreach (var name in names)
                {
                    allPanelName += name + ";";
                    if (ShowDialogWhiteList.Contains(name))
                    {
                        notSkip = true;
                        break;
                    }
                }
                if (!notSkip)
                {
                    Debug.Log($"暂时屏蔽界面：{allPanelName}");
                    return null;
                }
            }
            return base.Overlay(names, args);
        }
        public override XUI.UIGroup OverlayHotFix(IEnumerable<string> names, int assetBundleIndex, params object[] args)
        {
            // Applies the same gate as Overlay to hot-fix bundle panels.
            if (Client.Ins.MergeForest != null) MergeForestGameModule.EventHideHintArrow?.Trigger();
            if (!canShowDialog)
            {
                var notSkip = false;
                var allPanelName = "";
                foreach (var name in names)
                {
                    allPanelName += name + ";";
                    if (ShowDialogWhiteList.Contains(name))
                    {
                        notSkip = true;
                        break;
                    }
                }
                if (!notSkip)
                {
                    Debug.Log($"暂时屏蔽界面：{allPanelName}");
                    return null;
                }
            }
            return base.OverlayHotFix(names, assetBundleIndex, args);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // On resume, checks again only if a check has already passed and the client is
            // initialised. CheckUpdateIfNeed still applies its throttle.
            if (!pauseStatus)
            {
                if (passUpdateTime != 0 && Client.IsInited)
                {
                    CheckUpdateIfNeed();
                }
            }
        }

        private int hasPatch = 0; // 0:否 1:有 2:已更新   
        //判断更新，如需要强制退出
        public void RestartIfUpdate()
        {
            // Restarts only after OnPassUpdate has moved a found patch from 1 to 2, then resets
            // the flag.
            if (hasPatch == 2)
            {
                Client.Ins.RestartGame();
                hasPatch = 0;
            }
        }

        public void OnPassUpdate()
        {
            // Records the pass time used by the throttle. A patch found earlier in the session
            // then leads to a restart.
            passUpdateTime = TimeUtil.Timestamp;

            //有微更新
            if (hasPatch == 1)
            {
                hasPatch = 2;
            }

            RestartIfUpdate();
        }

        public void OnFindMainUpdate(string info)
        {
            UpdateManager.Ins.GoToMainUpdate();
        }

        public void OnFindPatchUpdate(string info, float size)
        {
            Debug.Log(string.Format("Find patch: {0}, {1}", info, size));
            // Marks a patch as found before its download starts, so the next passed update
            // restarts the game.
            hasPatch = 1;
            UpdateManager.Ins.GotoPatchUpdate();
        }

        public void OnPatchDownloadProgress(string patchName, float currentProgress, int currentPatch, int totalPatch)
        {

        }

        public void OnPatchDownloadFail(string error)
        {

        }

        public void OnPatchDownloadFinish()
        {

        }

        public void OnVerifyStart()
        {

        }

        public void OnVerifyFail()
        {

        }

        public void OnVerifySuccess()
        {

        }

        public void OnError(string error)
        {
            Debug.LogError("热更新出错: " + error);
        }
        void ChangeCanShowDialog(ClientEvent e, params object[] args)
        {
            // Only the first argument is read, and it must be a bool. With no arguments the flag
            // stays unchanged.
            if (args.Length > 0)
            {
                canShowDialog = (bool)args[0];
            }
        }
    }
}
