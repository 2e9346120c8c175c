/*
 * Runs as a singleton MonoBehaviour that bundles the game's shared helpers: timers ticked from
 * Update, saving on pause or quit, ad wrappers, sprite lookups, list shuffling and sorting, Bezier
 * paths, localization key search, network time and GZip plus Base64 string encoding. Timers tick
 * only once the client reports it is initialized, and each tick is at least one second of unscaled
 * time apart. Each tick advances the shared ServerTime counter by one, then fires due one-shot
 * timers and repeating timers in four sorted lists. Two lists are keyed on the local timestamp or
 * on a repeat interval in seconds, and the other two on ServerTime values. Ad, save and icon
 * helpers all reach the game through Client.Ins.
 */
using DG.Tweening;
using Google.Protobuf.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XPlugin.Data;
using XPlugin.Data.Json;
using XPlugin.Localization;
using XPlugin.Security;
using XPlugin.Update;
using Random = UnityEngine.Random;

namespace GameClient
{
    public class Utility : Singleton<Utility>
    {
        /// <summary>
        /// Directions of the hint arrow (ArrowTips.ArrowDirection); the arrow points down at 1.
        /// </summary>
        public static class ArrowTipsStyle
        {
            public const int Down = 1;
            public const int Up = 2;
            public const int Left = 3;
            public const int Right = 4;
            public const int Leftdown = 5;
            public const int Leftup = 6;
            public const int Rightup = 7;
            public const int Rightdown = 8;
        }

        /// <summary>
        /// One-shot callbacks keyed by SUtility.Stamp_NowDateTime values. SortedList keeps the keys
        /// ascending, which lets CheckTimer stop at the first key still in the future.
        /// </summary>
        protected SortedList<long, Action> listTimer = new SortedList<long, Action>();
        /// <summary>
        /// Repeating callbacks keyed by their interval in unscaled seconds. Every callback added
        /// with the same interval shares one UpdateTimer and one last-fire time.
        /// </summary>
        protected SortedList<float, UpdateTimer> listUpdateTimer = new SortedList<float, UpdateTimer>();

        /// <summary>
        /// Same as listTimer, but the keys are compared against ServerTime instead of the local
        /// clock.
        /// </summary>
        protected SortedList<long, Action> listTimer_Server = new SortedList<long, Action>();
        /// <summary>
        /// Repeating callbacks keyed by an interval counted in ServerTime ticks.
        /// </summary>
        protected SortedList<int, UpdateTimer> listUpdateTimer_Server = new SortedList<int, UpdateTimer>();
        /// <summary>
        /// Minimum unscaled seconds between two ticks of UpdateTime.
        /// </summary>
        float checkTime = 1;
        long ExitTime;
        /// <summary>
        /// A seconds counter that UpdateTime advances by one per tick; the _Server timers compare
        /// against it.
        /// </summary>
        public long ServerTime;

        float lastUpdateTimer = 0;

        /// <summary>
        /// Number of points GetPath samples along a curve.
        /// </summary>
        private int pathPoint = 15;

        /// <summary>
        /// Hosts queried for the HTTP Date header by GetBeijingTime. Index 0 is tried first for
        /// Chinese language settings, otherwise index 1, so the order of the entries matters.
        /// </summary>
        static string[] NetTimeAddressList = {
                                             //百度
                                             "https://www.baidu.com",
                                             //谷歌
                                             "https://www.google.com",
                                         };

        private void Update()
        {
            // Nothing ticks, not even ServerTime, until the client has finished initializing.
            if (!Client.IsInited)
                return;

            UpdateTime();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (Client.Ins == null)
                return;

            // Saving happens only when the app goes into the background (pauseStatus true), not
            // when it resumes; the moment of leaving is kept in ExitTime.
            if (pauseStatus)
            {
                ExitTime = SUtility.Stamp_NowDateTime;
                if (null != Client.Ins.Game)
                {
                    // The day rollover check runs before the saves so the stored data reflects any
                    // change of day.
                    Client.Ins.Game.CheckTomorrow();
                    Client.Ins.SaveLocalGameData(true);
                    Client.Ins.SaveLocalHomeData();
                    Client.Ins.SaveDataSub();
                }
            }
        }

        /// <summary>
        /// Runs the same save sequence as pausing, without recording ExitTime.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (Client.Ins == null)
                return;
            if (null != Client.Ins.Game)
            {
                Client.Ins.Game.CheckTomorrow();
                Client.Ins.SaveLocalGameData(true);
                Client.Ins.SaveLocalHomeData();
                Client.Ins.SaveDataSub();
            }
        }

        /// <summary>
        /// Runs the action once after the delay, as a coroutine on this component. WaitForSeconds
        /// uses scaled time, so a changed Time.timeScale stretches the wait, and deactivating the
        /// object stops the coroutine before the action runs.
        /// </summary>
        public void Delay(Action action, float delay)
        {
            StartCoroutine(DoSomething());
            IEnumerator DoSomething()
            {
                yield return new WaitForSeconds(delay);
                action?.Invoke();
            }
        }

        public static void Vibration(int duration = 10, int amplitude = 1)
        {
            // Both parameters are replaced by the game's configured values, so the arguments
            // passed in have no effect on the vibration.
            duration = Client.Ins.Game.VibrationDuration;
            amplitude = Client.Ins.Game.VibrationAmplitude;
            // Vibration is on unless the encrypted preference SettingVibration has been set to
            // false.
            if (XPlugin.Security.PlayerPrefsAES.GetBool("SettingVibration", true))
            {
                Client.Ins.Native.Vibrator(duration, amplitude);
            }
        }

        void UpdateTime()
        {
            var time = Time.unscaledTime;

            // The check uses strictly greater than, and the last tick is reset to the current
            // time. With checkTime 1, frames at 0.0, 0.9, 1.05 and 2.1 produce ticks at 1.05 and
            // 2.1.
            if (time - lastUpdateTimer > checkTime)
            {
                // ServerTime moves one unit per tick, so it follows tick count rather than a clock
                // read.
                ServerTime++;

                lastUpdateTimer = time;

                CheckTimer();

                CheckUpdateTimer();

                CheckTimer_Server();

                CheckUpdateTimer_Server();
            }
        }

        /// <summary>
        /// Several actions at the same timestamp are combined into one multicast delegate, so a
        /// duplicate key never throws.
        /// </summary>
        public void AddTimer(long date, Action act)
        {
            if (!listTimer.ContainsKey(date))
            {
                listTimer.Add(date, act);
            }
            else
            {
                listTimer[date] += act;
            }
        }

        public void AddTimer_Server(long date, Action act)
        {
            if (!listTimer_Server.ContainsKey(date))
            {
                listTimer_Server.Add(date, act);
            }
            else
            {
                listTimer_Server[date] += act;
            }
        }

        /// <summary>
        /// Removing the last action at a timestamp deletes the key, so the key cannot sit in the
        /// list with a null delegate.
        /// </summary>
        public void RemoveTimer(long date, Action act)
        {
            if (!listTimer.ContainsKey(date))
            {
                return;
            }

            listTimer[date] -= act;

            if (null == listTimer[date])
            {
                listTimer.Remove(date);
            }
        }

        public void RemoveTimer_Server(long date, Action act)
        {
            if (!listTimer_Server.ContainsKey(date))
            {
                return;
            }

            listTimer_Server[date] -= act;

            if (null == listTimer_Server[date])
            {
                listTimer_Server.Remove(date);
            }
        }

        /// <summary>
        /// The keys are copied first because fired entries are removed during the loop. Example:
        /// now = 1000 with keys 990, 1000 and 1005 fires 990 and 1000, removes both, and stops at
        /// 1005.
        /// </summary>
        void CheckTimer()
        {
            long now = SUtility.Stamp_NowDateTime;

            var list = new List<long>(listTimer.Keys);

            foreach (var i in list)
            {
                // Keys are ascending, so the first future key means every later key is in the
                // future too.
                if (now < i)
                {
                    break;
                }
                if (null != listTimer[i])
                {
                    listTimer[i]();
                }
                // Each entry is removed after it fires, which makes these timers one-shot.
                listTimer.Remove(i);
            }
        }

        /// <summary>
        /// Same loop as CheckTimer, but "now" is the ServerTime counter.
        /// </summary>
        void CheckTimer_Server()
        {
            long now = ServerTime;

            var list = new List<long>(listTimer_Server.Keys);

            foreach (var i in list)
            {
                if (now < i)
                {
                    break;
                }
                if (null != listTimer_Server[i])
                {
                    listTimer_Server[i]();
                }
                listTimer_Server.Remove(i);
            }
        }

        /// <summary>
        /// The float interval itself is the key, so two callers share a timer only when their
        /// intervals are exactly equal.
        /// </summary>
        public void AddUpdateTimer(float time, Action act)
        {
            if (!listUpdateTimer.ContainsKey(time))
            {
                listUpdateTimer.Add(time, new UpdateTimer(act));
            }
            else
            {
                listUpdateTimer[time].func += act;
            }
        }

        public void AddUpdateTimer_Server(int time, Action act)
        {
            if (!listUpdateTimer_Server.ContainsKey(time))
            {
                listUpdateTimer_Server.Add(time, new UpdateTimer(act));
            }
            else
            {
                listUpdateTimer_Server[time].func += act;
            }
        }

        public void RemoveUpdateTimer(float time, Action act)
        {
            if (!listUpdateTimer.ContainsKey(time))
            {
                return;
            }

            listUpdateTimer[time].func -= act;

            if (null == listUpdateTimer[time].func)
            {
                listUpdateTimer.Remove(time);
            }
        }

        public void RemoveUpdateTimer_Server(int time, Action act)
        {
            if (!listUpdateTimer_Server.ContainsKey(time))
            {
                return;
            }

            listUpdateTimer_Server[time].func -= act;

            if (null == listUpdateTimer_Server[time].func)
            {
                listUpdateTimer_Server.Remove(time);
            }
        }

        /// <summary>
        /// This runs only once per tick, so an interval shorter than checkTime still fires at most
        /// once per tick. The snapshot lets entries be removed while looping.
        /// </summary>
        void CheckUpdateTimer()
        {
            float time = Time.unscaledTime;

            foreach (var i in new List<KeyValuePair<float, UpdateTimer>>(listUpdateTimer))
            {
                if (null != i.Value.func)
                {
                    // Fires when more than the interval has passed since this entry last fired,
                    // and the fire time is recorded before the callback runs.
                    if (time - i.Value.lastUpdateTime > i.Key)
                    {
                        i.Value.lastUpdateTime = time;
                        i.Value.func.Invoke();
                    }
                }
                else
                {
                    // An entry whose delegate has become null is dropped on the next pass.
                    listUpdateTimer.Remove(i.Key);
                }
            }
        }

        /// <summary>
        /// Unlike CheckUpdateTimer this uses &gt;=. Since ServerTime rises by one per tick, an
        /// entry with key 5 fires every 5 ticks.
        /// </summary>
        void CheckUpdateTimer_Server()
        {
            long time = ServerTime;

            foreach (var i in new List<KeyValuePair<int, UpdateTimer>>(listUpdateTimer_Server))
            {
                if (null != i.Value.func)
                {
                    if (time - i.Value.lastUpdateTime_Server >= i.Key)
                    {
                        i.Value.lastUpdateTime_Server = time;
                        i.Value.func.Invoke();
                    }
                }
                else
                {
                    listUpdateTimer_Server.Remove(i.Key);
                }
            }
        }

        /// <summary>
        /// Plays a rewarded video and calls finishCb only when the ad SDK reports Status true. A
        /// not-finished or not-ready video shows a localized tip instead.
        /// </summary>
        public static void Ads_ShowVideo(Action finishCb, string placement = "", Action startCb = null)
        {
            // The GM skip flag grants the reward at once without showing an ad.
            if (GMPlayer.JumpAD)
            {
                finishCb?.Invoke();
                return;
            }

            if (Client.Ins.Ads.IsVideoReady())
            {
                // Flagged before showing so other ad code can tell that the last ad was a rewarded
                // one.
                Client.Ins.Ads.IsLastShowRewardAds = true;
                Client.Ins.Ads.ShowVideo(placement, start =>
                {
                    startCb?.Invoke();
                }, finish =>
                {
                    if (finish["Status"].OptBool(false))
                    {
                        finishCb.Invoke();
                        // With the config switch at 1, a finished rewarded video also resets the
                        // interstitial timestamp and the play counter.
                        if (Client.Ins.Config.Reward_IS_Switch == 1)
                        {
                            // 看激励视频，刷新插屏时间
                            Client.Ins.Ads.LastShowInterAdsTime = SUtility.Stamp_NowDateTime;
                            Client.Ins.Game.PlayNum = 0;
                        }
                    }
                    else
                    {
                        global::CommonTip.Show(LocalizedUtil.T("AD_NOT_FINISH"), false);
                    }
                });
            }
            else
            {
                global::CommonTip.Show(LocalizedUtil.T("AD_NOT_READY"), false);
            }
        }

        /// <summary>
        /// Shows an interstitial only when the ad manager allows it. finishCb is passed to that
        /// check and is otherwise invoked only from the ad's finish callback.
        /// </summary>
        public static void ShowInter(string placement = "", Action startCb = null, Action finishCb = null)
        {
            if (Client.Ins.Ads.CanShowInterInGame(finishCb))
            {
                // 展示插屏广告
                Client.Ins.Ads.LastShowInterAdsTime = SUtility.Stamp_NowDateTime;
                Client.Ins.Game.LevelPlayNumInter = 0;
                Client.Ins.Ads.ShowInter(placement, start =>
                {
                    //完成插屏广告，当次战斗结束再看就不弹了
                    Client.Ins.Ads.LastShowInterAdsTime = SUtility.Stamp_NowDateTime;
                    Client.Ins.Game.LevelPlayNumInter = 0;
                    startCb?.Invoke();
                }, finish =>
                {
                    finishCb?.Invoke();
                });
            }
        }

        /// <summary>
        /// Tracks whether the banner is shown, based on the start and finish callbacks and on
        /// Ads_HideBanner.
        /// </summary>
        public static bool isBannerShow;

        public static void Ads_ShowBanner(Action startCb = null, Action finishCb = null, string placement = "")
        {
            // No banner is requested once the player has the no-ads state.
            if (Client.Ins != null
    && !Client.Ins.Game.IsNoADS)
            {
                Client.Ins.Ads.ShowBanner(placement, start =>
                {
                    isBannerShow = true;
                    startCb?.Invoke();
                }, finish =>
                {
                    isBannerShow = false;
                    finishCb?.Invoke();
                });
            }
        }

        public static void Ads_HideBanner()
        {
            if (Client.Ins != null)
            {
                isBannerShow = false;
                Client.Ins.Ads.HideBanner();
            }
        }

        Atlas _GameAtlas;

        protected override void Awake()
        {
            base.Awake();
            // Loaded once when the singleton wakes; UResources is used with the path Atlas/Game.
            _GameAtlas = UResources.Load<Atlas>("Atlas/Game");
        }

        //将Atlas中的图标转换成Texture2d
        public Texture2D GetTexture2DFromAtlas(Sprite sprite)
        {
            // Copies the sprite's rectangle out of its atlas texture into a new texture of the
            // same size. GetPixels needs the source texture to be readable, and the caller owns
            // the returned texture.
            Texture2D texture2d = new Texture2D((int)sprite.textureRect.width, (int)sprite.textureRect.height);
            Color[] colors = sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height);
            texture2d.SetPixels(colors);
            texture2d.Apply();
            return texture2d;
        }

        /// <summary>
        /// 汤锅收获或者订单奖励图标
        /// </summary>
        public Sprite GetSpriteFromID(int spriteId)
        {
            // Returns null when the icon entry is missing or its GetIcon result is null; otherwise
            // returns the icon.
            Sprite icon = Client.Ins.Icon[spriteId]?.GetIcon();
            if (icon == null)
            {
                return null;
            }
            return icon;
        }

        /// <summary>
        /// 根据名字拿资源
        /// </summary>
        public Sprite GetSpriteByName(string name)
        {
            // Looks the name up in the Item atlas.
            return AtlasManager.GetSprite("Item",name);
        }

        public Sprite GetSpriteByID(int id)
        {
            Sprite icon = Client.Ins.Icon[id]?.GetIcon();
            if (icon == null)
            {
                return null;
            }
            return icon;
        }


        /// <summary>
        /// HOME界面资源获取
        /// </summary>
        public Sprite GetSpriteHomeByID(int id)
        {
            Sprite icon = Client.Ins.Icon[id]?.GetIcon();
            if (icon == null)
            {
                return null;
            }
            return icon;
        }


        /// <summary>
        /// SubIsLandHome界面访问资源
        /// </summary>
        public Sprite GetSpriteSubIsLandByID(int id)
        {
            Sprite icon = Client.Ins.Icon[id]?.GetIcon();
            if (icon == null)
            {
                return null;
            }
            return icon;
        }

        /// <summary>
        /// 获取不知道具体类型的地形对象资源
        /// </summary>
        public Sprite GetSpriteByUnknownType(int id)
        {
            // Lookup order: a terrain building id uses its PicID icon; otherwise the id is tried
            // directly as an icon id; failing that, the first TokenHumanData with a matching
            // HumanID uses its SpineID. Returns null when none of these gives an icon.
            Sprite icon = null;
            if (Client.Ins.TerrainBuilding.TerrainBuildingDatas.ContainsKey(id))
            {
                TerrainBuildingData mergeForestData;
                Client.Ins.TerrainBuilding.TerrainBuildingDatas.TryGetValue(id, out mergeForestData);
                icon = GetSpriteByResourcesID(mergeForestData.PicID);
            }
            else
            {
                icon = GetSpriteByID(id);
                if(icon == null)
                {
                    List<TokenHumanData> humanDatas = Client.Ins.MergeForest.TokenHumanDatas;
                    for (int i = 0; i < humanDatas.Count; i++)
                    {
                        if (humanDatas[i].HumanID == id)
                        {
                            var picId = humanDatas[i].SpineID;
                            icon = GetSpriteByResourcesID(picId);
                            break;
                        }
                    }
                }
            }
            return icon;
        }

        public Sprite GetSpriteByResourcesID(int id)
        {
            Sprite icon = Client.Ins.Icon[id]?.GetIcon();
            if (icon == null)
            {
                return null;
            }
            return icon;
        }

        public Sprite GetTaskInfoSprite(int id)
        {
            Sprite icon = Client.Ins.Icon[id]?.GetIcon();
            if (icon == null)
            {
                return null;
            }
            return icon;
        }

        public Sprite GetTaskSpriteByName(string spritename)
        {
            // Looks the name up in the Task atlas, the same atlas GetNewbieTaskSpriteByName uses.
            return AtlasManager.GetSprite("Task", spritename);
        }

        public Sprite GetNewbieTaskSpriteByName(string spritename)
        {
            return AtlasManager.GetSprite("Task", spritename);
        }

        public Sprite GetGameSpriteByResourcesName(string spritename)
        {
            return AtlasManager.GetSprite("Game", spritename);
        }

        public Sprite GetCollectSpriteByCollectType(CollectType type)
        {
            // Each collect type maps to a sprite name in the Task atlas. Types not listed in the
            // switch keep the initial name.
            string icon = "";
            switch (type)
            {
                case CollectType.Coin:
                    icon = "1";
                    break;
                case CollectType.Diamond:
                    icon = "2";
                    break;
                case CollectType.Key:
                    icon = "3";
                    break;
                case CollectType.Energy:
                    icon = "4";
                    break;
                case CollectType.Experience:
                    icon = "5";
                    break;
                case CollectType.Wood:
                    icon = "6";
                    break;
                case CollectType.Stone:
                    icon = "7";
                    break;
                case CollectType.ExpHome:
                    icon = "ExpHome";
                    break;
                case CollectType.ExchangePoint:
                    icon = "11";
                    break;
                case CollectType.SubStamina:
                    icon = "12";
                    break;
                case CollectType.VIPExp:
                    icon = "16";
                    break;
            }


            return AtlasManager.GetSprite("Task", icon);
        }

        // 数组随机选择X个元素，返回X个元素的集合
        public static List<T> GetAppointedLengthArrayFromArray<T>(List<T> array, int length)
        {
            if (array == null || array.Count <= 0)
            {
                return null;
            }

            if (length <= 0)
            {
                return null;
            }

            int l = 0;
            if (length > array.Count)
            {
                l = array.Count;
            }
            else
            {
                l = length;
            }

            List<T> newArray = GetRandomIntList(array);
            if (newArray == null || newArray.Count <= 0)
            {
                return null;
            }

            // GetRange copies the first l elements into a new list.
            return newArray.GetRange(0, l);
        }

        /**
         * 目的：数组的随机排序
         * 实现思路：随机抽出数组中的一个元素放入新的数组中，并从原数组中移除该元素。
         * 
         * */
        public static List<T> ArrayRandomSort<T>(List<T> array)
        {
            // Works on a copy, so the input list keeps its order. Each pass moves one element
            // picked at random, with the integer Range upper bound exclusive, until the copy is
            // empty.
            List<T> temp1 = new List<T>();
            foreach (var a in array)
            {
                temp1.Add(a);
            }
            List<T> temp = new List<T>();
            int a1 = temp1.Count;
            while (temp.Count < a1)
            {
                int index = UnityEngine.Random.Range(0, temp1.Count);
                temp.Add(temp1[index]);
                temp1.RemoveAt(index);
            }
            return temp;
        }

        /// <summary>
        /// Fisher-Yates shuffle done in place: walking down from the end, each slot swaps with a
        /// random index from 0 to itself inclusive. The same list is returned, and a fresh
        /// System.Random is created on every call.
        /// </summary>
        public static List<T> GetRandomIntList<T>(List<T> list)
        {
            System.Random rd = new System.Random();
            int index = list.Count;
            while (index > 1)
            {
                index--;
                int a = rd.Next(index + 1);
                T temp = list[index];
                list[index] = list[a];
                list[a] = temp;
            }
            return list;
        }

        public static T GetRandomElementFromArray<T>(List<T> array)
        {
            int lenth = array.Count;
            // Scales a random fraction to an index. For 4 elements, a draw of 0.6 gives floor(2.4)
            // = 2. An empty list makes the indexer throw.
            int index = (int)Math.Floor(Random.Range(0f, 1f) * lenth);
            return array[index];
        }

        public static int GetRandomIndexFromArray<T>(List<T> array)
        {
            int lenth = array.Count;
            return (int)Math.Floor(Random.Range(0f, 1f) * lenth);
        }

        /// <summary>
        /// Removes only the first matching element, in place, and returns the same list.
        /// </summary>
        public static List<T> RemoveElementFromArray<T>(T value, List<T> array)
        {
            if (array.Contains(value))
            {
                array.Remove(value);
            }
            return array;
        }

        /// <summary>
        /// Bubble sort in place, in descending order; SortArrInt below sorts ascending.
        /// </summary>
        public static List<float> SortArr(List<float> arr)
        {
            for (int i = 0; i < arr.Count - 1; i++)
            {
                for (int j = 0; j < arr.Count - 1; j++)
                {
                    if (arr[j] < arr[j + 1])
                    {
                        float temp = (float)arr[j];
                        arr[j] = arr[j + 1];
                        arr[j + 1] = temp;
                    }
                }
            }

            return arr;
        }

        public static List<int> SortArrInt(List<int> arr)
        {
            for (int i = 0; i < arr.Count - 1; i++)
            {
                for (int j = 0; j < arr.Count - 1; j++)
                {
                    if (arr[j] > arr[j + 1])
                    {
                        var temp = arr[j];
                        arr[j] = arr[j + 1];
                        arr[j + 1] = temp;
                    }
                }
            }

            return arr;
        }

        /// <summary>
        /// Samples pathPoint points on a quadratic Bezier curve at t = (i+1)/pathPoint. With 15
        /// points, t runs 1/15 to 1, so the begin point is left out and the last point equals
        /// endPos.
        /// </summary>
        public Vector3[] GetPath(Vector3 begin, Vector3 bend, Vector3 endPos)
        {
            Vector3[] Points = new Vector3[pathPoint];
            for (int i = 0; i < pathPoint; i++)
            {
                float t = (float)(i + 1) / pathPoint;
                Points[i] = GetBezierPoint(t, begin, bend, endPos);
            }
            return Points;
        }


        /// <summary>
        /// Quadratic Bezier: start weighted (1-t)², the control point 2t(1-t), end t². At t = 0.5
        /// this gives 0.25·start + 0.5·center + 0.25·end.
        /// </summary>
        public Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
        {
            return (1 - t) * (1 - t) * start + 2 * t * (1 - t) * center + t * t * end;
        }

        /// <summary>
        /// Returns the midpoint pushed by 10 on both x and y, with z set to 0. Start (0,0) and end
        /// (100,40) give (60,30,0).
        /// </summary>
        public Vector3 BendPos(Vector3 startPos, Vector3 endPos)
        {
            float X = startPos.x + (endPos.x - startPos.x) / 2 + 10;
            float Y = startPos.y + (endPos.y - startPos.y) / 2 + 10;
            return new Vector3(X, Y, 0);
        }

        /// <summary>
        /// Returns the matching key itself, which equals prefix + id, or an empty string when no
        /// localization key matches. The translated text is not returned.
        /// </summary>
        public string GetLocallizedByIDAll(int id, string prefix)
        {
            string locallizedStr = "";
            foreach (var item in LocalizedDict.Ins.Dict)
            {
                if (item.Key == (prefix + id))
                {
                    return item.Key;
                }
            }
            return locallizedStr;
        }

        /// <summary>
        /// Returns the first key, in dictionary order, whose first numeric underscore-separated
        /// part equals id.
        /// </summary>
        public string GetLocallizedByID(int id)
        {
            string locallizedStr = "";
            foreach (var item in LocalizedDict.Ins.Dict)
            {
                if (SplitStr(item.Key)== id)
                {
                    return item.Key;
                }
            }
            return locallizedStr;
        }

        /// <summary>
        /// Returns the first part between underscores that parses as an int: ITEM_12_NAME gives 12.
        /// Each failed TryParse sets the result to 0, so a key with no numeric part gives 0, not
        /// the initial 1.
        /// </summary>
        private int SplitStr(string str)
        {
            var numStr = 1;
            //根据“_”切割字符串，检索有没有包含相关ID的数字
            var sub = str.Split(new Char[] {'_'});
            for (int i = 0; i < sub.Length; i++)
            {
                var splitStr = sub[i];
                if (int.TryParse(splitStr, out numStr))
                {
                    break;
                }
            }
            return numStr;
        }

        /// <summary>
        /// Only reports whether the device has some network path, not whether any server answers.
        /// </summary>
        public static bool IsNetWorkReachable()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                return true;
            }
            return false;
        }

        public static DateTime GetBeijingTime()
        {
            int requestTimes = 0;
            // Picks the starting host from the current language; the local function can switch to
            // the other host once.
            int addressIndex = Localization.Language == LanguageEnum.zh ? 0 : 1;
    
            DateTime GetNetWorkTime()
            {
                try
                {
                    requestTimes++;
                    // A blocking, synchronous HEAD request without following redirects; only the
                    // Date header is used.
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(NetTimeAddressList[addressIndex]);
                    httpWebRequest.Method = "HEAD";
                    httpWebRequest.AllowAutoRedirect = false;
                    HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                    // A 302 Found is accepted as well as 200, since its Date header is just as
                    // usable.
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Found)
                    {
                        string fileCreateTime = response.GetResponseHeader("date");
                        response.Close();
                        DateTime dateTime;
                        // The parse result is not checked. On failure, TryParseExact leaves
                        // DateTime.MinValue, which then gets the 8 hours added.
                        GMTStrParse(fileCreateTime, out dateTime);
                        //全球标准时转北京时间
                        return dateTime.AddHours(8);
                    }
                }
                catch (Exception)
                {
                    // Both hosts are tried once each: requestTimes stays below the list length
                    // only on the first failure. After that, or on any other status code, it
                    // returns DateTime.Now.
                    if (requestTimes < NetTimeAddressList.Length)
                    {
                        addressIndex = 1 - addressIndex;
                        return GetNetWorkTime();
                    }
                }
                return DateTime.Now;
            }
    
            return GetNetWorkTime();
        }

        public static bool GMTStrParse(string gmtStr, out DateTime gmtTime)
        {
            // 标准 GMT 时间示例: Sun, 13 Mar 2016 01:39:34 GMT
            var usCulture = new CultureInfo("en-US");
            // The "r" format is the RFC 1123 pattern; the en-US culture keeps the day and month
            // names in English.
            return DateTime.TryParseExact(gmtStr, "r", usCulture, DateTimeStyles.None, out gmtTime);
        }

        /// <summary>
        /// Compresses and Base64-encodes the text, then cuts it into chunks of 25000 characters. A
        /// 60000-character result gives 25000, 25000 and 10000, and an empty input gives an empty
        /// list.
        /// </summary>
        public static List<string> SpiltString(string str)
        {
            string log = GZipCompressString(str);
            var transmit_log = log;
            List<string> transmit_logs = new List<string>();
            for (int i = 0; i < log.Length; i += 25000)
            {
                if (transmit_log.Length - i > 25000)
                { //如果转换后剩余的文本长度大于每次发送长度
                    var tempStr = log.Substring(i, 25000);
                    transmit_logs.Add(tempStr);
                }
                else
                {
                    var tempStr = log.Substring(i);
                    transmit_logs.Add(tempStr);
                }
            }
            return transmit_logs;
        }

        #region 实现数据压缩方式
        /// <summary>  
        /// GZIP压缩字符串  
        /// </summary>  
        /// <param name="rawString">压缩源字符串</param>  
        public static string GZipCompressString(string rawString)
        {
            // Null and empty input return an empty string without compressing.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            else
            {
                // Text is encoded as UTF-8, then gzipped, then Base64-encoded; GetStringByString
                // reverses these steps.
                byte[] rawData = Encoding.UTF8.GetBytes(rawString.ToString());
                byte[] zippedData = Compress(rawData);
                return Convert.ToBase64String(zippedData);
            }
        }
        /// <summary>  
        /// 数据压缩  
        /// </summary>  
        /// <param name="rawData">原始数据</param>  
        static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so that closing the GZip stream, which writes its final block and
            // footer, leaves the MemoryStream readable for ToArray. Reading before Close would
            // return incomplete data.
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            compressedzipStream.Close();
            return ms.ToArray();
        }
        #endregion

        #region 解压方式
        /// <summary>
        /// Public entry point that turns a Base64 GZip string made by GZipCompressString back into
        /// text.
        /// </summary>
        public static string GetStringByString(string value)
        {
            return GZipDecompressString(value);
        }
        /// <summary>  
        /// GZIP解压缩为指定类型的字符串  
        /// </summary>  
        private static string GZipDecompressString(string zippedString)
        {
            if (string.IsNullOrEmpty(zippedString) || zippedString.Length == 0)
            {
                return "";
            }
            else
            {
                // Input that is not valid Base64 makes FromBase64String throw a FormatException.
                byte[] zippedData = Convert.FromBase64String(zippedString.ToString());
                return Encoding.UTF8.GetString(Decompress(zippedData));
            }
        }
        /// <summary>  
        /// ZIP解压  
        /// </summary>  
        /// <param name="zippedData">需要解压的数据</param>  
        /// <returns>解压后的数据</returns>  
        public static byte[] Decompress(byte[] zippedData)
        {
            // Reads the decompressed bytes in 1024-byte blocks until Read returns 0, so the output
            // size does not need to be known in advance.
            GZipStream compressedzipStream = new GZipStream(new MemoryStream(zippedData), CompressionMode.Decompress);
            MemoryStream outBuffer = new MemoryStream();
            byte[] block = new byte[1024];
            while (true)
            {
                int bytesRead = compressedzipStream.Read(block, 0, block.Length);
                if (bytesRead <= 0)
                    break;
                else
                    outBuffer.Write(block, 0, bytesRead);
            }
            compressedzipStream.Close();
            return outBuffer.ToArray();
        }

        #endregion
    }
}
