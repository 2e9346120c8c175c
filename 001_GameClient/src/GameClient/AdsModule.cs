/*
 * Wraps the native ad layer for banner, interstitial, rewarded video, native, float and box ads,
 * and in TV mode drives the Pellatia ad flow. InitData starts the interstitial timer and
 * initialises native ads. Ready creates the PellatiaAds instance only when TV mode is on, and
 * every Pellatia member depends on it. LastShowInterAdsTime and IsLastShowRewardAds are shared by
 * OnGamePauseInterAds and CanShowInterInGame, which space interstitials by Config.is_time and
 * Config.is_level. The rect-based show calls turn a RectTransform into a normalised corner string
 * through GetCornerInfo.
 */
using System;

using UnityEngine;
using XPlugin;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Update;
using static XPlugin.Data.Json.JObject;

namespace GameClient
{
    /// <summary>
    /// Passes ad requests to the native layer and, in TV mode only, runs the in-house ads through
    /// PellatiaAds. It has no saved state: the JSON and protobuf members return null or do nothing.
    /// </summary>
    public class AdsModule : BaseModule
    {
        private PellatiaAds PellatiaAds;

        /// <summary>
        /// Only valid after Ready has run in TV mode; PellatiaAds is null otherwise. The same holds
        /// for IsPellatiaAdReady.
        /// </summary>
        public PellatiaAdInfo PellatiaAdInfo => PellatiaAds.AdInfo;
        /// <summary>
        /// 是否移除广告
        /// </summary>
        public bool IsRemoveAds;

        /// <summary>
        /// 插屏广告上次展示时间
        /// </summary>
        public long LastShowInterAdsTime;

        /// <summary>
        /// 上次展示的是否是激励广告
        /// </summary>
        public bool IsLastShowRewardAds;
        /// <summary>
        /// The callback runs first, before the timer is reset and native ads are initialised, so
        /// anything it does still sees LastShowInterAdsTime at its earlier value.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            if (cb != null)
                cb();

            // Starting the timer here makes every time-based interstitial check count from module
            // start rather than from zero.
            LastShowInterAdsTime = SUtility.Stamp_NowDateTime;
            IsLastShowRewardAds = false;

            Client.Ins.Native.InitAds();
        }

        public void Ready()
        {
            if (Client.Ins.Config.TVMode)
            {
                // The ad is requested at once, so one is usually cached before ShowPellatiaAd is
                // called.
                PellatiaAds = new PellatiaAds();
                PellatiaAds.Init();
            }
        }

        public void Destroy()
        {
        }

        public void InitJson(JObject json)
        {
        }

        public string ToJsonKey()
        {
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {
        }

        public Google.Protobuf.IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// 更新游戏广告配置表，原生层在初始化广告的时候需要根据配置去创建广告
        /// </summary>
        public void UpdateAdsConfig()
        {
            // Only the remove-ads flag is sent, so set IsRemoveAds before calling and the native
            // side builds its ads from the current value.
            JObject json = new JObject();
            json.Add("IsRemoveAds", IsRemoveAds);
            Client.Ins.Native.UpdateAdsConfig(json);
        }

        #region 通用广告接口

        /// <summary>
        /// 显示 Banner 广告
        /// </summary>
        /// <param name="placement"></param>
        /// <param name="start"></param>
        /// <param name="finish"></param>
        public void ShowBanner(string placement = "", Action<JObject> start = null, Action<JObject> finish = null, bool isTop = false)
        {
            Client.Ins.Native.ShowBannerAds(placement, start, finish, isTop);
        }

        /// <summary>
        /// 关闭 Banner 广告
        /// </summary>
        public void HideBanner()
        {
            Client.Ins.Native.HideBannerAds();
        }

        /// <summary>
        /// 显示插屏广告
        /// </summary>
        /// <param name="placement"></param>
        /// <param name="start"></param>
        /// <param name="finish"></param>
        public void ShowInter(string placement, Action<JObject> start, Action<JObject> finish)
        {
            Client.Ins.Native.ShowInterAds(placement, start, finish);
        }

        /// <summary>
        /// 激励广告是否准备就绪
        /// </summary>
        /// <returns></returns>
        public bool IsVideoReady(string placement = "")
        {
            return Client.Ins.Native.IsVideoAdsReady(placement);
        }

        /// <summary>
        /// 显示激励广告
        /// </summary>
        /// <param name="placement"></param>
        /// <param name="start"></param>
        /// <param name="finish"></param>
        public void ShowVideo(string placement, Action<JObject> start, Action<JObject> finish)
        {
            Client.Ins.Native.ShowVideoAds(placement, start, finish);
        }

        /// <summary>
        /// 显示原生广告
        /// </summary>
        /// <param name="rect">广告显示位置</param>
        /// <param name="mainCamera">主摄像机</param>
        /// <param name="placement"></param>
        public void ShowNative(RectTransform rect, Camera mainCamera, string placement = "")
        {
            // A null rect is logged and the ad is not shown. mainCamera may be null; GetCornerInfo
            // handles that case.
            if (rect == null)
            {
                Debug.LogError("[AdModule]:ShowNative Rect is NULL");
                return;
            }
            Client.Ins.Native.ShowNativeAds(placement, GetCornerInfo(rect, mainCamera));
        }

        /// <summary>
        /// 关闭原生广告
        /// </summary>
        public void HideNative()
        {
            Client.Ins.Native.HideNativeAds();
        }

        /// <summary>
        /// 显示浮窗广告
        /// </summary>
        /// <param name="rect">广告显示位置</param>
        /// <param name="placement"></param>
        public void ShowFloat(RectTransform rect, Camera mainCamera, string placement = "")
        {
            if (rect == null)
            {
                Debug.LogError("[AdModule]:ShowFloat Rect is NULL");
                return;
            }
            Client.Ins.Native.ShowFloatAds(placement, GetCornerInfo(rect, mainCamera));
        }

        /// <summary>
        /// 隐藏浮窗广告
        /// </summary>
        public void HideFloat()
        {
            Client.Ins.Native.HideFloatAds();
        }

        /// <summary>
        /// 显示插屏大图
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="mainCamera"></param>
        public void ShowBox(RectTransform rect, Camera mainCamera, string placement = "")
        {
            if (rect == null)
            {
                Debug.LogError("[AdModule]:ShowBox Rect is NULL");
                return;
            }

            Client.Ins.Native.ShowBoxAds(placement, GetCornerInfo(rect, mainCamera));
        }

        /// <summary>
        /// 隐藏插屏大图
        /// </summary>
        public void HideBox()
        {
            Client.Ins.Native.HideBoxAds();
        }
        #endregion

        #region PellatiaAd
        public bool IsPellatiaAdReady => PellatiaAds.IsShow;
        /// <summary>
        /// Outside TV mode this does nothing and onReward is never called. A cached ad that is not
        /// yet rewarded is shown at once. Otherwise a new ad is fetched behind a wait tip and shown
        /// on success; on failure the error is shown and false is reported.
        /// </summary>
        public void ShowPellatiaAd(Action<bool> onReward)
        {
            if (Client.Ins.Config.TVMode)
            {
                if (PellatiaAds.AdInfo != null && !PellatiaAds.AdInfo.IsRewarded)
                {
                    UI.PellatiaAdDialog.Show(onReward);
                    return;
                }

                UI.WaitTip.Show(false);
                PellatiaAds.GetAd((bool ret, PellatiaAdInfo info, string error) =>
                {
                    UI.WaitTip.Hide();
                    if (ret)
                        UI.PellatiaAdDialog.Show(onReward);
                    else
                    {
                        global::CommonTip.Show(error, false);
                        onReward?.Invoke(false);
                    }
                });
            }
        }

        /// <summary>
        /// Fetches a fresh ad with no callback. On success AdInfo becomes an unrewarded ad for the
        /// next ShowPellatiaAd; on failure the old ad stays.
        /// </summary>
        public void ClosePellatiaAd()
        {
            if (Client.Ins.Config.TVMode)
            {
                PellatiaAds.GetAd(null);
            }
        }
        #endregion

        /// <summary>
        /// Returns "left|top|width|height" as fractions of the screen, with top measured down from
        /// the upper edge. It uses the top-left (index 1) and bottom-right (index 3) world corners.
        /// With a camera they are projected to viewport space; without one the world position is
        /// divided by the screen size in pixels. For example, top-left (0.1, 0.9) and bottom-right
        /// (0.6, 0.7) give "0.1|0.1|0.5|0.2".
        /// </summary>
        private string GetCornerInfo(RectTransform rect, Camera mainCamera)
        {
            Vector3[] arr = new Vector3[4];
            rect.GetWorldCorners(arr);
            Vector2 upLeftPos;
            if (mainCamera != null)
            {
                upLeftPos = RectTransformUtility.WorldToScreenPoint(mainCamera, arr[1]);
                upLeftPos = mainCamera.ScreenToViewportPoint(upLeftPos);
            }
            else
            {
                //没有挂载相机
                upLeftPos = arr[1];
                var x = upLeftPos.x / Screen.width;
                var y = upLeftPos.y / Screen.height;
                upLeftPos = new Vector2(x, y);
            }
            Vector2 bottomRightPos;
            if (mainCamera != null)
            {
                bottomRightPos = RectTransformUtility.WorldToScreenPoint(mainCamera, arr[3]);
                bottomRightPos = mainCamera.ScreenToViewportPoint(bottomRightPos);
            }
            else
            {
                //没有挂载相机
                bottomRightPos = arr[3];
                var x = bottomRightPos.x / Screen.width;
                var y = bottomRightPos.y / Screen.height;
                bottomRightPos = new Vector2(x, y);
            }

            return $"{upLeftPos.x}|{1 - upLeftPos.y}|{bottomRightPos.x - upLeftPos.x}|{upLeftPos.y - bottomRightPos.y}";
        }

        public void OnGamePauseInterAds(ref long exitTime)
        {
            // An exitTime of 0, or a rewarded ad shown just before, means no interstitial: the
            // flag is cleared and the interval timer restarts.
            if (exitTime == 0 || IsLastShowRewardAds)
            {
                IsLastShowRewardAds = false;
                LastShowInterAdsTime = SUtility.Stamp_NowDateTime;
                return;
            }
            // An interstitial plays only when at least is_time has passed since the last one and
            // the player is neither new nor ad-free. The timer is set before the call and again
            // when the ad starts.
            if (SUtility.Stamp_NowDateTime - LastShowInterAdsTime >= Client.Ins.Config.is_time && !Client.Ins.Game.IsNewPlayer && !Client.Ins.Game.IsNoADS)
            {
                LastShowInterAdsTime = SUtility.Stamp_NowDateTime;
                ShowInter("", (JObject start) =>
                {
                    LastShowInterAdsTime = SUtility.Stamp_NowDateTime;
                }, (JObject finish) =>
                {
                });
            }
            // Zeroed through ref so the caller's stored exit time is consumed once it has been
            // checked.
            exitTime = 0;

        }

        /// <summary>
        /// Returns false and runs cb for new or ad-free players. It also does so when fewer than
        /// is_level levels have been played and is_time has not passed; reaching either threshold
        /// allows an ad. For example, with is_level 3 and the interval not elapsed,
        /// LevelPlayNumInter 2 gives false and 3 gives true. cb runs only on the false path.
        /// </summary>
        public bool CanShowInterInGame(Action cb = null)
        {
            if (Client.Ins.Game.IsNewPlayer || (Client.Ins.Game.LevelPlayNumInter < Client.Ins.Config.is_level && SUtility.Stamp_NowDateTime - LastShowInterAdsTime < Client.Ins.Config.is_time) || Client.Ins.Game.IsNoADS)
            {
                if (cb != null)
                    cb();
                return false;
            }
            return true;
        }
    }
}
