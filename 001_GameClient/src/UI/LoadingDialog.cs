/*
 * Runs the scene-loading screen. StartLoad resets flags, starts a non-looping Spine cutscene and
 * launches LoadingAsync. That coroutine raises a fake progress value, waits for the hot fix and
 * then for this scene's asset bundles, and loads the scene with activation held back. When
 * progress reaches 100 it activates the scene and opens that scene's UI. Every frame, Update draws
 * the shared fields (_displayProgress, loadingState and the bundle counters) as a bar, a
 * percentage and a status or tip line. SetLoadingEvent sends stat events as progress crosses fixed
 * thresholds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameClient;
using Game;
using NaughtyAttributes;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using XUI;
using AnimationState = Spine.AnimationState;

namespace UI
{
    public class LoadingDialog : SingleUiBehaviour<LoadingDialog>
    {
        [RenameAttr("进度")] //进度条
        public RectTransform progress;

        [RenameAttr("进度比例")] //进度比例显示
        public UnityEngine.UI.Text proRate;

        /// <summary>
        /// Percent from 0 to 100 read by Update. StartLoad's coroutines and the download wait
        /// overwrite it in turn.
        /// </summary>
        private int _displayProgress = 5;

        private bool isAnimFinish = false;

        public SkeletonGraphic LoadingSpine;

        /// <summary>
        /// Seconds the last progress stage will wait for the cutscene's Complete callback before
        /// giving up on it.
        /// </summary>
        private float waitAnimFinishMaxTime = 5f;

        private string[] Specify = new string[6];//用于保存tips的多语言值

        public UnityEngine.UI.Text Text_Specify;//展示tips的UI组件

        private int LastValue;//上一个值下标

        private int CurrentValue;//当前值下标     

        private float lastInvoke = 0;//上一次的计时
        private float invokeInterval = 1; //广告tip展示时间

        private int loadingIndex = 0; //...序列

        private LoadingState _loadingState = LoadingState.OtherLoading;

        private LoadingState loadingState
        {
            get => _loadingState;
            set => _loadingState = value;
        }

        private LoadingScene sceneType;

        private ABDownloadState abDownloadState;

        /// <summary>
        /// Decides whether TileScene loading sends stat events and the novice-guide enter event.
        /// </summary>
        public static bool IsNewDevice => Client.Ins.Player.IsNewDevice;

        /// <summary>
        /// Static group saved by OnShow. Back returns the menu to it.
        /// </summary>
        private static UIGroup uiGroup;

        public static void OnShow()
        {
            uiGroup = UIMod<ModMenu>.Ins.Overlay(new[] { "UI/MergeForest/LoadingDialog" });
        }

        /// <summary>
        /// Seconds, counted from the start of WaitForDownloadingAssetBundle, that the first queued
        /// request may go without a UnityWebRequest.
        /// </summary>
        private float downloadABTimeout = 30; //下载分包超时时间

        public void Update()
        {
            RenewLoadingText();
            proRate.text = _displayProgress + "%";
            // The bar is 1033 units wide at 100% and always 51 high. For example, 35% gives a
            // width of about 361.6.
            progress.sizeDelta = new Vector2(1033 * (_displayProgress / 100f), 51);
        }

        /// <summary>
        /// Chooses the text by loadingState: hot-fix progress, or a download counter with cycling
        /// dots, or a localized tip that rotates every 3 s.
        /// </summary>
        public void RenewLoadingText()
        {
            if (loadingState == LoadingState.LoadingHotFix)
            {
                Text_Specify.gameObject.SetActive(true);
                Text_Specify.text = LocalizedUtil.T("CommonTip_Downloading") + HotUpdate.Ins.loadHotFixProgressString;
            }
            else if (loadingState == LoadingState.LoadingAB)
            {
                string[] progressStr = {".", "..", "..."};
                Text_Specify.gameObject.SetActive(true);
                // invokeInterval paces only the dots. The download loop sets it to 1 and
                // LoadingEnd sets it to 5, while tip rotation uses a fixed 3 s.
                if (Time.time - lastInvoke > invokeInterval)
                {
                    lastInvoke = Time.time;
                    Text_Specify.text = LocalizedUtil.T("CommonTip_Downloading") + $"({downloadedABCount}/{needDownloadABCount})" + progressStr[loadingIndex];
                    // The dots cycle ".", "..", "..." and then repeat. The counter shows
                    // downloadedABCount/needDownloadABCount.
                    loadingIndex = (loadingIndex + 1) % progressStr.Length;
                }
            }
            else
            {
                // Specify is filled by AddSpecifyInfo in StartLoad, so the tip text comes from the
                // keys loaded for the current load.
                Text_Specify.text = Specify[CurrentValue];

                //按一定时间切换tips
                if (Time.time - lastInvoke > 3)
                {
                    lastInvoke = Time.time;
                    CurrentValue = GetSpecifyIndex();

                    // GetSpecifyIndex writes CurrentValue itself, so the discarded return still
                    // re-rolls it until it differs from LastValue. With all six tips available
                    // this ends quickly.
                    while (CurrentValue == LastValue)
                    { //如果前后随机的tips一致 则继续随机
                        GetSpecifyIndex();
                    }

                    LastValue = CurrentValue;
                    Text_Specify.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the index is 0 to
        /// Specify.Length - 1.
        /// </summary>
        int GetSpecifyIndex()
        {
            CurrentValue = UnityEngine.Random.Range(0, Specify.Length);
            return CurrentValue;
        }

        //https://docs.unity3d.com/ScriptReference/SceneManagement.SceneManager.LoadSceneAsync.html
        //实例化场景
        public void StartLoad(string sceneName, LoadingScene _sceneType, System.Action<bool> onDone = null, int subIslandStage = 1, bool needHideTip = true)
        {
            // sceneType is stored before anything else because SetLoadingEvent, the bundle checks
            // and the final switch in LoadingAsync all read it.
            sceneType = _sceneType;
            if (_sceneType == LoadingScene.TileScene)
            {
                Client.Ins.Worker.InitWokers();
            }

            Client.Ins.SetInitedValue(true);
            // Resetting HomeStarDesignManager.HasInit makes the HomeStarDesign and
            // HomeCallForIdeas branches of LoadingAsync wait until it is set again.
            Game.HomeManager.HasInit = false;
            Game.HomeStarDesignManager.HasInit = false;
            Text_Specify.gameObject.SetActive(false);
            isAnimFinish = false;
            LoadingSpine.freeze = false;
            // "Cutscene" plays once. Its Complete handler sets isAnimFinish, which the last
            // progress loop waits on for up to waitAnimFinishMaxTime.
            LoadingSpine.AnimationState.SetAnimation(0, "Cutscene", false).Complete += delegate ( TrackEntry trackEntry ) { isAnimFinish = true; };
            StartCoroutine(LoadingAsync(sceneName, onDone, subIslandStage));
            if (needHideTip)
            {
                CommonTip.Hide();
                CommonTip_Box.Hide();
                FX.EffectManager.Ins.HideTaskTip();
            }

            AddSpecifyInfo();
        }

        private void AddSpecifyInfo()
        {
            for (int i = 0; i < Specify.Length; i++)
            {
                // Keys run from Loading_Specify1 to Loading_Specify6 for the six slots.
                Specify[i] = LocalizedUtil.T("Loading_Specify" + (i + 1));
            }
        }

        /// <summary>
        /// Stages run in order: fake climb to 35, hot-fix wait, bundle download, optional
        /// sub-island data, scene load held before activation, and progress to 100. Scene-specific
        /// UI setup follows, then onDone(true).
        /// </summary>
        private IEnumerator LoadingAsync(string sceneName, System.Action<bool> onDone = null, int subIslandStage = 1)
        {
            MergeForestGameModule.EventChangeScene?.Trigger();
            _displayProgress = 5;
            RemoveAssetBundleFromMemory();

            //热更准备
            if (HotUpdate.Ins.loadHotFixProgress >= 100)
            {
                // If the hot fix is already complete, progress climbs 5 per frame from 5 to 35
                // over six frames.
                while (_displayProgress < 35)
                {
                    _displayProgress += 5;
                    yield return null;
                }
            }

            // The bar is set to 35 whether or not the hot fix was done, and stays there while the
            // wait below runs.
            _displayProgress = 35;
            yield return new WaitUntil(()=>Client.Ins!=null && HotUpdate.Ins.loadHotFixProgress >= 100);
           
            // 分包下载逻辑
           
            SetLoadingEvent(0);
            // Resets the timing baseline and the last reported threshold, so the next stat events
            // measure time from here.
            lastLoadingEventTime = Time.realtimeSinceStartup;
            lastLoadingProgress = 0;
            // The download wait sets progress to 0 and then to the download percent. LoadingEnd
            // puts it back to 35 once the bundles are ready.
            yield return WaitForDownloadingAssetBundle();
            if (sceneType == LoadingScene.SubislandScene)
            {
                // Sub-island data is requested only when the module is missing from
                // moduleInitedDic or marked not inited.
                if(!Client.Ins.moduleInitedDic.ContainsKey(EDataType.SubIsland) || !Client.Ins.moduleInitedDic[EDataType.SubIsland])
                {
                    yield return WaitForLoadSubislandData(subIslandStage);
                }
            }

            // With allowSceneActivation false, Unity loads the scene but holds it before
            // activation until the flag is set true.
            AsyncOperation op = SceneManager.LoadSceneAsync(sceneName);
            op.allowSceneActivation = false;
            if (!op.isDone)
            {
                if (sceneType == LoadingScene.TileScene || sceneType == LoadingScene.SubislandScene)
                {
                    // The target is initProgress + source / 5, so a source value of 100 adds 20.
                    // For example, from 35 with TileSceneProgress at 50 the bar climbs 2 per frame
                    // to 45 and holds there. Once the source reaches 100, the loop ends when the
                    // bar reaches at least 55.
                    int initProgress = _displayProgress;
                    bool isLoading = true;
                    while (isLoading)
                    {
                        yield return null;
                        int sceneTileSceneProgress = sceneType == LoadingScene.TileScene
                            ? Client.Ins.TileSceneProgress
                            : Client.Ins.LoadSubDataProgress;
                        if (sceneTileSceneProgress >= 100)
                        {
                            _displayProgress += 2;
                            isLoading = _displayProgress < initProgress + (sceneTileSceneProgress / 5);
                        }
                        else if (_displayProgress < initProgress + (sceneTileSceneProgress / 5))
                        {
                            _displayProgress += 2;
                        }

                        SetLoadingEvent(_displayProgress);
                    }
                }

                // Because && binds tighter than ||, the loop runs while the bar is under 99, or
                // while the cutscene is unfinished and under 5 s have passed since nowTime. The
                // climb itself counts toward those 5 s, and Mathf.Min keeps the bar at 99 while it
                // waits.
                float nowTime = Time.realtimeSinceStartup;
                //loading动画等待
                while (_displayProgress < 99 || !isAnimFinish && Time.realtimeSinceStartup - nowTime < waitAnimFinishMaxTime)
                {
                    yield return null;
                    int changeValue = _displayProgress + 2;
                    _displayProgress = Mathf.Min(99, changeValue);
                    SetLoadingEvent(_displayProgress);
                }

                _displayProgress = 100;
                SetLoadingEvent(_displayProgress);

                // Activation is released only after 100 is shown and reported, and the coroutine
                // then yields one frame.
                op.allowSceneActivation = true;
                yield return null;
            }

            // 根据场景类型初始化内容
            switch (sceneType)
            {
                //天道树场景
                case LoadingScene.TileScene:
                    // Waits for the end of the frame, then polls each frame until the scene's
                    // GameManager exists before initializing the game.
                    yield return new WaitForEndOfFrame();
                    while (GameManager.Ins == null)
                    {
                        yield return null;
                    }

                    Client.Ins.MergeForest.InitGame();
                    StartCoroutine(GameManager.Ins.Initial());
                    if (IsNewDevice)
                    {
                        StatEvent.Novice_Guide_Enter_Scene.Trigger();
                    }

                    GC.SuppressFinalize(op);
                    Back();
                    // Passes whether a completion callback was supplied.
                    MainDialog.Show(onDone != null);
                    onDone?.Invoke(true);
                    Utility.Ins.GetSpriteByID((int)Client.Ins.Shop.sMonthCardDecorate);
                    break;
                case LoadingScene.HomeScene:
                    yield return new WaitForEndOfFrame();
                    while (Game.HomeManager.Ins == null)
                    {
                        yield return 0;
                    }

                    Client.Ins.Book.ClearLinkList();
                    Client.Ins.Build.ClearFastList();
                    Back();
                    HomeMainBoard.Show();
                    HomeModel.EventOnHomeAndUILoadFinish?.Trigger();

                    onDone?.Invoke(true);
                    break;
                case LoadingScene.SubislandScene:
                    Debug.Log("进入副岛");
                    yield return new WaitForEndOfFrame();
                    //副岛进入先直接跳过检查显示主界面
                    Client.Ins.Book.ClearLinkList();
                    Client.Ins.Build.ClearFastList();
                    Back();
                    SubIslandInDialog.Show();
                    SubisLandMainDialog.Show();
                    onDone?.Invoke(true);
                    break;
                case LoadingScene.HomeStarDesignScene:
                    yield return new WaitForEndOfFrame();
                    while (Game.HomeStarDesignManager.Ins == null || !Game.HomeStarDesignManager.HasInit)
                    {
                        yield return 0;
                    }

                    Back();
                    HomeStarDecorateBoard.Show();
                    onDone?.Invoke(true);
                    break;

                case LoadingScene.HomeCallForIdeasScene:
                    yield return new WaitForEndOfFrame();
                    while (Game.HomeCallForIdeasManager.Ins == null || !Game.HomeStarDesignManager.HasInit)
                    {
                        yield return 0;
                    }

                    Back();
                    HomeCallForIdeasBoard.Show();
                    onDone?.Invoke(true);
                    break;
            }
        }

        /// <summary>
        /// Tracks the download of this scene's bundles. The loop stops when loadingState leaves
        /// LoadingAB while the updater is not initializing, whether through LoadingEnd here or
        /// through OnWriteRemoteAssetFinished from outside. It also stops early on the request
        /// timeout.
        /// </summary>
        public IEnumerator WaitForDownloadingAssetBundle()
        {
            int sceneIndex = (int)sceneType;
            
            //获取需要下载的abName数量
            List<string> needDownloadAbNames = Client.Ins.Update.GetDownloadABNamesBySceneIndex(sceneIndex);
            
            abDownloadState = ABDownloadState.Start;
            _displayProgress = 0;
            loadingState = LoadingState.LoadingAB;
            
            needDownloadABCount = needDownloadAbNames.Count;
            // Starting at 1 makes the counter read (1/N) while the first bundle downloads.
            downloadedABCount = 1;
            float startDownloadingTime = Time.realtimeSinceStartup;
            if (CheckAssetBundleIsReady())
            {
                LoadingEnd();
                yield break;
            }

            while (needDownloadAbNames.Count > 0 && (Client.Ins.Update.isUpdateIniting || loadingState == LoadingState.LoadingAB))
            {
                if (Client.Ins.Update.RequestList.Count > 0)
                {
                    invokeInterval = 1f;
                    // If the first queued request still has no UnityWebRequest after
                    // downloadABTimeout, the error is logged and the coroutine ends. Otherwise it
                    // waits 2 s and, if the request is still empty, loops back.
                    if (Client.Ins.Update.RequestList[0].Uwr == null)
                    {
                        abDownloadState = ABDownloadState.CheckingRequestList;
                        //一定时间uwr为null
                        if (Time.realtimeSinceStartup - startDownloadingTime > downloadABTimeout)
                        {
                            Debug.LogError($">>>分包Log<<<RequestList[0].Uwr一直为null, 连接超时");
                            yield break;
                        }

                        yield return new WaitForSeconds(2f);

                        //终止死锁
                        if (Client.Ins.Update.RequestList[0].Uwr == null)
                        {
                            Debug.LogError($">>>分包Log<<<RequestList[0].Uwr为null,继续等待……");
                            continue;
                        }
                    }

                    abDownloadState = ABDownloadState.Downloading;
                    // If the first request belongs to another scene and this scene is not ready,
                    // the first needed bundle is re-queued through CheckLocalAB after 2 s, but
                    // only when CheckRequestList does not find it.
                    if (!Client.Ins.Update.CheckIsDownloadingCurrentAB(sceneIndex) && !CheckAssetBundleIsReady())
                    {
                        Debug.Log($">>>分包Log<<<当前下载的不是主包，在下载: {Client.Ins.Update.RequestList[0].AssetBundleName}");
                        if (!Client.Ins.Update.CheckRequestList(needDownloadAbNames[0]))
                        {
                            Debug.Log($">>>分包Log<<<当前下载的不是主包，且队列没有主包，重新增加主包下载。");
                            yield return new WaitForSeconds(2f);
                            Client.Ins.Update.CheckLocalAB(needDownloadAbNames);
                        }
                    }

                    //更新进度条进度
                    int lastProgress = _displayProgress;
                    // DownloadProgress is a fraction from 0 to 1 and is shown as a percent. A drop
                    // from the previous frame, such as 98 to 3, is counted as the next bundle
                    // starting, capped at needDownloadABCount.
                    _displayProgress = (int)(Client.Ins.Update.DownloadProgress * 100);
                    SetLoadingEvent(_displayProgress, true);
                    if (lastProgress > _displayProgress)
                    {
                        downloadedABCount = Mathf.Min(downloadedABCount + 1, needDownloadABCount);
                    }

                    yield return 0;
                }
                else
                {
                    // With an empty queue, a ready scene ends the wait at once. Otherwise, after 3
                    // s the needed bundles are queued again if nothing for this scene is
                    // downloading.
                    if (CheckAssetBundleIsReady())
                    {
                        LoadingEnd();
                        yield break;
                    }
                    abDownloadState = ABDownloadState.NoDownloadRequest;
                    Debug.Log($">>>分包Log<<<资源包没准备好，且没下载队列，重开下载队列: {abDownloadState}");
                    yield return new WaitForSeconds(3f);
                    if (Client.Ins.Update.RequestList.Count <= 0 || Client.Ins.Update.RequestList[0].Uwr == null || !Client.Ins.Update.CheckIsDownloadingCurrentAB(sceneIndex))
                    {
                        Client.Ins.Update.CheckLocalAB(needDownloadAbNames);
                    }
                }
            }

            // The coroutine ends either way after this second. A failed download is only logged,
            // and LoadingAsync carries on to the scene load.
            yield return new WaitForSeconds(1f);
            if (!CheckAssetBundleIsReady())
            {
                Debug.LogError($">>>分包Log<<<多次尝试下载主包失败，无法获取。待下载AB包数：{needDownloadAbNames.Count} downloadState: {abDownloadState}");
            }
        }
        
        /// <summary>
        /// Starts the sub-island data load and yields one frame. The later wait on
        /// LoadSubDataProgress in LoadingAsync tracks its completion.
        /// </summary>
        public IEnumerator WaitForLoadSubislandData(int subIslandStage)
        {
            Client.Ins.LoadSubIslandData(subIslandStage);
            yield return 0;
        }

        private int needDownloadABCount = 0;
        private int downloadedABCount = 0;
        /// <summary>
        /// Not ready while the updater initializes, or while this scene's bundle is at the head of
        /// the queue below 100%. Otherwise the updater's check for the current scene decides.
        /// </summary>
        private bool CheckAssetBundleIsReady()
        {
            if (Client.Ins.Update.isUpdateIniting)
            {
                return false;
            }
            int sceneIndex = (int)sceneType;
            if (Client.Ins.Update.RequestList.Count > 0 && Client.Ins.Update.CheckIsDownloadingCurrentAB(sceneIndex) && Client.Ins.Update.DownloadProgress < 1f)
            {
                return false;
            }

            return Client.Ins.Update.CheckABDicReadyWithCurrentScene(sceneIndex);
        }

        /// <summary>
        /// Has an effect only during the bundle stage. Calling LoadingEnd here switches the state
        /// so the download loop can exit on its next check.
        /// </summary>
        public void OnWriteRemoteAssetFinished(string abName)
        {
            int sceneIndex = (int)sceneType;
            //检查current AB 包下载UpdateMode是否正确，并检查UpdateManager的ABDic的AB是否与当前传进来的一致
            if (loadingState == LoadingState.LoadingAB && Client.Ins.Update.CheckABDicReadyWithCurrentScene(sceneIndex))
            {
                LoadingEnd();
            }
        }

        /// <summary>
        /// Goes back to tip mode and sets the bar to 35, which becomes initProgress for the
        /// scene-load stage.
        /// </summary>
        private void LoadingEnd()
        {
            loadingState = LoadingState.OtherLoading;
            invokeInterval = 5;
            _displayProgress = 35;
            abDownloadState = ABDownloadState.Idle;
        }
        
        

        //返回HomeScene
        public void Back()
        {
            CancelInvoke(nameof(RenewLoadingText));
            Resources.UnloadUnusedAssets();
            // Closes what opened over the loading screen while it loaded (a guide's mask), and then the loading
            // screen itself.
            UIMod<ModMenu>.Ins.BackTo(uiGroup, true);
            UIMod<ModMenu>.Ins.Back(true);
        }

        //网络返回登录界面
        public void NetworkRollBack()
        {
            //目前只有副岛在等待网络，其他地方等待的话，请另外判断具体从哪里进入的loading界面
            if (sceneType != LoadingScene.SubislandScene) return;

            // Closes the loading screen, then reopens the overlay so uiGroup points at the new
            // one. After 1.3 s it clears the tip menu and leaves the sub-island.
            Back();//关掉ugui界面
            OnShow();
            Utility.Ins.Delay(() =>
            {
                UIMod<ModTip>.Ins.BackTo(null);
                Client.Ins.SubIsland.LeaveSubIsland2();
            }, 1.3f);
        }

        public void RemoveAssetBundleFromMemory()
        {
            //判断内存释放
            int sceneIndex = (int)sceneType;
            // Runs at the start of LoadingAsync, after StartLoad has set sceneType, so the current
            // scene's index is passed.
            Client.Ins.Update.RemoveOtherAssetBundle(sceneIndex);
        }

        //进入天道树loading打点
        private int[] cLoadingEventProgress = new int[] { 0, 36, 45, 50, 55, 99, 100 };
        /// <summary>
        /// Thresholds for download-stage events. As in the scene array, the first entry fires on an
        /// exact match and the later ones fire when progress crosses them.
        /// </summary>
        private int[] cABLoadingEventProgress = new int[] { 10, 50, 100 };

       
        /// <summary>
        /// Highest threshold already reported. A later threshold fires only when progress reaches
        /// it from below this value.
        /// </summary>
        private int lastLoadingProgress = 0;
        private float lastLoadingEventTime = 0;
        /// <summary>
        /// No events are sent for Home and HomeStarDesign, for TileScene only on a new device, and
        /// for SubislandScene only on the first entry. The prefix depends on scene and stage. For
        /// example, with lastLoadingProgress at 36, a jump to 52 fires Loading_45 and then
        /// Loading_50, and the second event's time is near zero.
        /// </summary>
        public void SetLoadingEvent(int loadingProgress, bool isDownloadingAB = false)
        {
            if (sceneType == LoadingScene.HomeScene || sceneType == LoadingScene.HomeStarDesignScene)
            {
                return;
            }

            if (sceneType == LoadingScene.TileScene && !IsNewDevice)
            {
                return;
            }
            //进入副岛事件打点必须处于第一次进入副岛的状态
            if (sceneType == LoadingScene.SubislandScene && !Guide23.firstEnterSubisland) return;

            string loadingType = "";
            if (isDownloadingAB)
            {
                if (sceneType == LoadingScene.TileScene)
                loadingType = "Download_Resource_";
                else if (sceneType == LoadingScene.SubislandScene)
                    loadingType = "SubIsland_Download_Resource_";
            }
            else
            {
                if (sceneType == LoadingScene.SubislandScene)
                {
                    loadingType = "SubIsland_First_";
                }
            }
            
            var progressArray = cLoadingEventProgress;
            if (isDownloadingAB)
            {
                progressArray = cABLoadingEventProgress;
            }
            // The first threshold fires on every call with exactly that value, carries no timing
            // parameter, and leaves lastLoadingProgress unchanged.
            if (loadingProgress == progressArray[0])
            {
                var statEvent = new StatEvent($"{loadingType}Loading_{progressArray[0]}");
                statEvent.Trigger();
            }

            for (int i = 1; i < progressArray.Length; i++)
            {
                if (loadingProgress >= progressArray[i] && lastLoadingProgress < progressArray[i])
                {
                    lastLoadingProgress = progressArray[i];
                    var statEvent = new StatEvent($"{loadingType}Loading_{progressArray[i]}");
                    // The parameter name is lowercased, for example
                    // "subisland_first_loading_45_time", and its value is the seconds since the
                    // previous event, as text.
                    statEvent.Trigger(new object[]
                    {
                        $"{loadingType}loading_{progressArray[i]}_time".ToLower(),
                        (Time.realtimeSinceStartup - lastLoadingEventTime).ToString()
                    });
                    lastLoadingEventTime = Time.realtimeSinceStartup;
                }
            }
        }
    }
}
