/*
 * Keeps the player's VIP state: the level table and the daily free amount read from the local
 * database, today's gained experience, whether the daily reward was claimed, and which level
 * packages were bought, which is saved through JSON and protobuf. Server requests return a new
 * level and experience, and RefreshVIPLevel pushes them into the player's VipLevel. That object's
 * change events, hooked up in InitInfo, come back to the two handlers at the end, which pick the
 * dialog to show. Callers steer that choice beforehand through a one-shot delay flag and through
 * extra button data for the next experience dialog. The Calc methods shorten timers by the current
 * level's speed-up values.
 */
using Auth;
using FX;
using Google.Protobuf;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using XUI;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using XTable;

namespace GameClient
{
    /// <summary>
    /// Button text and callback that are handed once to the next experience dialog and then
    /// dropped.
    /// </summary>
    public class VIPGetExpExtraData
    {
        public Action onDone;
        public string btnString;
    }
    
    public class VIPModule : BaseModule
    {
        /// <summary>
        /// Keyed by table level; MaxLevel and VipData's previous-level lookup both rely on these
        /// keys.
        /// </summary>
        public Dictionary<int, VipData> VIPDataDic = new Dictionary<int, VipData>();

        public bool hasGotDailyExp;
        public int dailyVipExpReward;
        public int todayGotExp;
        /// <summary>
        /// Levels whose package was bought; VIPPackage.hasBought reads this set directly, so a
        /// change here shows up at once.
        /// </summary>
        public ObservableHashSet<int> hasBoughtPackage = new ObservableHashSet<int>(ObserveType.Main_VIP);

        public static readonly ClientEvent EventOnVIPLevelChange = new ClientEvent();
        public static readonly ClientEvent EventOnVIPExpChange = new ClientEvent();
        public static readonly ClientEvent EventRefreshTodayExpLabel = new ClientEvent();
        public static readonly ClientEvent EventOnGetDailyReward = new ClientEvent();

        /// <summary>
        /// Set when a level-up happens while the VIP dialog is closed; CheckShowLvlUpDialog
        /// consumes it.
        /// </summary>
        private bool needShowLevelUpDialog = false;
        /// <summary>
        /// Sorting order of the effect pool canvas saved before flying icons raise it, and restored
        /// afterwards.
        /// </summary>
        private int UIPoolSorting;
        /// <summary>
        /// When true, the next experience change shows no dialog, and the flag is then cleared.
        /// </summary>
        private bool getExpDialogDelay = false;
        /// <summary>
        /// Consumed and set back to null by the next experience dialog shown in OnVIPExpChange.
        /// </summary>
        private VIPGetExpExtraData extraData = null;

        public const int VIP_Open_Level = 5;

        #region BaseModule

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["VIP"].GetReader();
            while (reader.Read())
            {
                var vipData = new VipData(reader);
                // Dictionary.Add throws on a repeated level, so the table must hold each level
                // once. Rows must also come in ascending order, because each VipData constructor
                // looks up the previous level here.
                VIPDataDic.Add(vipData.Level, vipData);
            }

            var valueReader = db["SpecialValue"].GetReader();
            while (valueReader.Read())
            {
                // Stops at the first matching key; if no row matches, dailyVipExpReward stays 0.
                if (valueReader["Key"].AsString().Equals("VIPDailyFree"))
                {
                    dailyVipExpReward = valueReader["Value"].AsInt();
                    break;
                }
            }

            cb?.Invoke();
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public void InitJson(JObject json)
        {
            // Adds to whatever the set already holds, without clearing it first.
            foreach (var token in json["BoughtPackage"].OptArray())
            {
                hasBoughtPackage.Add(token.AsInt());
            }
        }

        public string ToJsonKey()
        {
            return "VIP";
        }

        public JObject ToJsonValue()
        {
            var pkg = new JObject();
            // Written under the same "BoughtPackage" key that InitJson reads back.
            var boughtPackageArray = hasBoughtPackage.ToJson() as JArray;
            pkg["BoughtPackage"] = boughtPackageArray;

            return pkg;
        }

        public void InitProtobuf(ByteString msg)
        {
            var pb = new PbVIP();
            // A null message leaves pb empty, so nothing is added.
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }

            foreach (var v in pb.BoughtPackage)
            {
                hasBoughtPackage.Add(v);
            }
        }

        public IMessage ToProtobuf()
        {
            var pb = new PbVIP();

            foreach (var v in hasBoughtPackage)
            {
                pb.BoughtPackage.Add(v);
            }

            return pb;
        }

        public void Clear()
        {
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        #endregion

        public void ResetToday()
        {
            todayGotExp = 0;
        }

        public void InitInfo(JObject json)
        {
            JObject info = json["today"].OptObject();
            // Only the "today" object is read here; RefreshVIPLevel and AddExp later overwrite
            // todayGotExp during play.
            hasGotDailyExp = info["DailyVipExpReward"].OptBool();
            todayGotExp = info["DailyVipExpGet"].OptInt();
            // Each call adds one more handler pair, so calling this twice would make every change
            // show its dialog twice.
            Client.Ins.Player.Me.VipLevel.OnExpChange += OnVIPExpChange;
            Client.Ins.Player.Me.VipLevel.OnLevelChange += OnVIPLevelChange;
        }

        public int MaxLevel
        {
            // Assumes levels run from 0 with no gaps: rows 0 to 10 give 11 entries and MaxLevel
            // 10.
            get { return VIPDataDic.Count - 1; }
        }

        public VipData this[int level]
        {
            get
            {
                VipData data;
                // Returns null for a level that is not loaded, where indexing VIPDataDic directly
                // would throw.
                VIPDataDic.TryGetValue(level, out data);
                return data;
            }
        }

        void RefreshVIPLevel(JObject json, bool expGetDelay = false)
        {
            // The flag is set before SetValue, so if that call reaches OnVIPExpChange, the
            // experience dialog is skipped there.
            if (expGetDelay)
            {
                getExpDialogDelay = true;
            }

            // The server's figures replace the local ones instead of being added to them.
            todayGotExp = json["todayExp"].OptInt();
            Client.Ins.Player.Me.VipLevel.SetValue(json["vipLevel"].OptInt(), json["vipExp"].OptInt());
        }

        public static bool CheckVIPDialogCanShow()
        {
            return Client.Ins.Guide == null || !Client.Ins.Guide.IsGuiding;
        }

        public bool isVipDialogShowing()
        {
            // True only when the VIP dialog's group is the last entry of the page on top of the
            // menu stack.
            return UIMod<ModMenu>.Ins.Pages.Peek().Last() == VIPDialog.uiGroup;
        }

        public void CheckShowLvlUpDialog()
        {
            if (needShowLevelUpDialog)
            {
                needShowLevelUpDialog = false;
                VIPLevelUpDialog.Show();
            }
            else
            {
                // With no level-up pending, the next queued dialog is allowed to show.
                Client.Ins.DialogQueue.TryDequeue();
            }
        }

        public void WaitForShowLvUpDialog()
        {
            needShowLevelUpDialog = true;
        }

        public void SetExtra(string extraBtnString,Action _adWatchedAction = null)
        {
            if (extraData == null)
            {
                extraData = new VIPGetExpExtraData();
            }
            // The same object is reused, and both fields are overwritten, so a null callback
            // clears any earlier one.
            extraData.onDone = _adWatchedAction;
            extraData.btnString = extraBtnString;
        }

        public void ExpFly(int amount, Transform nowTra = null, Action cb = null)
        {
            // Without a source transform, no effect plays and cb is never called.
            if (nowTra != null)
            {
                EffectManager.Ins.ShowVIPExpEffect(nowTra, amount, false, cb);
            }
        }

        public void ExpDoBackForward(Vector3 startPos, int count, float backTime = 0.4f, float forwardTime = 0.5f,
            float? targetScale = null)
        {
            // Caps the number of flying icons: 10 becomes 6, and 0 or a negative count becomes 1.
            count = Mathf.Clamp(count, 1, 6);
            for (int i = 0; i < count; i++)
            {
                var targetTr = GetFlyTargetTr();
                // With none of the three dialogs open, no icon is spawned at all.
                if (targetTr == null)
                {
                    return;
                }

                var itemIconPrefab = EffectManager.Ins.UIPool.itemImg;
                GameObject fakeIcon = EffectManager.Ins.UIPool.Spawn(itemIconPrefab);
                fakeIcon.transform.position = startPos;
                fakeIcon.name = "vipExp";
                fakeIcon.GetComponent<UnityEngine.UI.Image>().sprite = Utility.Ins.GetCollectSpriteByCollectType(CollectType.VIPExp);
                fakeIcon.GetComponent<CanvasGroup>().alpha = 1f;
                fakeIcon.SetActive(true);
                // The order is saved and raised only for the first icon; saving it again would
                // store the already raised value. Each icon restores it when its flight ends, so
                // the first one to land drops the canvas back.
                if (i == 0) ChangeUIPoolSortingOrder();
                EffectManager.Ins.DOBackForward(fakeIcon.transform, targetTr, () => { EffectManager.Ins.UIPool.Despawn(fakeIcon, false); ResetUIPool(); }, backTime, forwardTime, targetScale);
            }
        }

        //经验条飞动结束/经验条缩放动画时经验条显示的图标
        private Transform GetFlyTargetTr()
        {
            // Checked in priority order: the VIP dialog, then the sub-island main dialog, then the
            // main dialog.
            if (SingleUiBehaviour<VIPDialog>.Ins)
            {
                return SingleUiBehaviour<VIPDialog>.Ins.levelText.transform;
            }

            if (SingleUiBehaviour<SubisLandMainDialog>.Ins)
            {
                return SingleUiBehaviour<SubisLandMainDialog>.Ins.VIPLabel.transform;
            }

            if (SingleUiBehaviour<MainDialog>.Ins)
            {
                return SingleUiBehaviour<MainDialog>.Ins.VIPLabel.transform;
            }

            return null;
        }

        public void AddExp(int amount, bool dialogDelay = false)
        {
            // Counted locally here, whereas RefreshVIPLevel takes the figure from the server.
            todayGotExp += amount;
            if (Client.Ins.Player.Me.VipLevel.IsMaxLevel)
            {
                // At the top level the today label is refreshed directly, before the experience is
                // added.
                EventRefreshTodayExpLabel.Trigger();
            }

            if (dialogDelay)
            {
                getExpDialogDelay = true;
            }

            Client.Ins.Player.Me.VipLevel.AddExp(amount);
        }

        private void ChangeUIPoolSortingOrder()
        {
            var canvas = EffectManager.Ins.UIPool.PoolCanvas;
            UIPoolSorting = canvas.sortingOrder;
            // Places the pool canvas one above the highest menu canvas, so the icons draw over
            // every open page.
            canvas.sortingOrder = (UIMod<ModMenu>.Ins.CurrentMaxCanvasSort + 1);
        }

        private void ResetUIPool()
        {
            var canvas = EffectManager.Ins.UIPool.PoolCanvas;
            canvas.sortingOrder = UIPoolSorting;
        }
        /// <summary>
        /// 计算Vip建造加速
        /// </summary>
        public void CalcVIPBuildTime(ref int time)
        {
            // Both overloads change the caller's variable in place and use the current level's
            // BuildSpeedIncrease.
            time = CalcTimeInt(time,  Client.Ins.Player.Me.VipLevel.Data.BuildSpeedIncrease);
        }

        public void CalcVIPBuildTime(ref float time)
        {
            time = CalcTimeFloat(time, Client.Ins.Player.Me.VipLevel.Data.BuildSpeedIncrease);
        }
        /// <summary>
        /// 计算Vip加工加速
        /// </summary>
        public void CalcVIPProcessTime(ref int time)
        {
            time = CalcTimeInt(time, Client.Ins.Player.Me.VipLevel.Data.ProcessingSpeedUp);
        }
        /// <summary>
        /// 计算Vip种植加速
        /// </summary>
        public int CalcVIPGrowTime(int time)
        {
            return CalcTimeInt(time,  Client.Ins.Player.Me.VipLevel.Data.FruitRipeSpeedIncrease);
        }
        /// <summary>
        /// 计算Vip订单加速
        /// </summary>
        public float CalcVIPOrderTime(float time)
        {
            return CalcTimeFloat(time,  Client.Ins.Player.Me.VipLevel.Data.OrderSpeedIncrease);
        }

        private int CalcTimeInt(int time, float percent)
        {
            // The time is divided by one plus the bonus and rounded up: 100 with 0.25 gives 80,
            // and 100 with 0.3 gives 76.92, which becomes 77. A bonus of 0 leaves the time
            // unchanged.
            return Mathf.CeilToInt(time / (1f + percent));
        }
        
        private float CalcTimeFloat(float time, float percent)
        {
            return time / (1f + percent);
        }

        #region Network

        public void GetDailyExp(Action cb = null)
        {
            // Once claimed, this returns without a request and without calling cb.
            if (hasGotDailyExp)
            {
                return;
            }

            var arg = new JObject
            {
                {"ad", false}
            };
            // Set before the request, so the experience dialog that the result triggers carries
            // this button text.
            SetExtra(LocalizedUtil.T("GAMECLIENT_VIPGETEXPEXTRADAT_CALCTIMEFLOAT"));
            Client.Ins.NewNetWork.Req("Vip.GetDailyVipExp", arg, false, ret =>
            {
                if (ret.Success)
                {
                    // On failure nothing changes and cb is not called.
                    hasGotDailyExp = true;
                    RefreshVIPLevel(ret.Ret as JObject);
                    EventOnGetDailyReward.Trigger();
                    cb?.Invoke();
                }
            });
        }

        public void GetMoreDailyExp(Action cb = null)
        {
            // The same endpoint with "ad" true. It does not check hasGotDailyExp, and passes a
            // delay so that this gain shows no experience dialog.
            var arg = new JObject
            {
                {"ad", true}
            };

            Client.Ins.NewNetWork.Req("Vip.GetDailyVipExp", arg, false, ret =>
            {
                if (ret.Success)
                {
                    RefreshVIPLevel(ret.Ret as JObject, true);
                    cb?.Invoke();
                }
            });
        }

        public void GetDailyTaskReward(int day, Action<bool> cb = null)
        {
            var arg = new JObject
            {
                {"day", day}
            };

            Client.Ins.NewNetWork.Req("Vip.GetDailyTaskExp", arg, true, ret =>
            {
                if (ret.Success)
                {
                    RefreshVIPLevel(ret.Ret as JObject);
                }

                // Called on failure too, with false, unlike the daily requests above.
                cb?.Invoke(ret.Success);
            });
        }

        public void RefreshTodayRewarded(Action cb = null)
        {
            Client.Ins.NewNetWork.Req("Vip.GetTodayVipRewarded", null, false, ret =>
            {
                if (ret.Success)
                {
                    // Reads the reply as a plain boolean, not as a JObject like the other replies.
                    hasGotDailyExp = (bool) ret.Ret;
                    cb?.Invoke();
                }
            });
        }

        public void BuyPackage(int level, Action<bool> cb = null)
        {
            // The level must exist in the table, because the indexer returns null for an unknown
            // level.
            VIPPackage package = this[level].Package;
            if (package.hasBought)
            {
                // Returns without calling cb when the package was already bought.
                return;
            }

            if (SpendDiamond(package.price))
            {
                // Recorded as bought before the rewards are granted, and saved locally with them
                // below.
                hasBoughtPackage.Add(level);

                foreach (var reward in package.rewardList)
                {
                    // Each reward is routed by its type; a type other than these three grants
                    // nothing.
                    switch (reward.Key)
                    {
                        case VIPPackageItemType.Currency:
                            Client.Ins.Bag.AddItem(reward.Value.itemID, reward.Value.amount);
                            break;
                        case VIPPackageItemType.NormalItem:
                            Client.Ins.MergeForest.AddBubbleItem(reward.Value.itemID, reward.Value.amount);
                            break;
                        case VIPPackageItemType.TrimItem:
                            Client.Ins.Home.AddOneTrim(reward.Value.itemID);
                            break;
                    }
                }

                Client.Ins.SaveLocalGameData();
                cb?.Invoke(true);
            }
            else
            {
                cb?.Invoke(false);
            }
        }

        public bool SpendDiamond(int diamondCount)
        {
            // The balance is checked on the player but reduced through the diamond item below.
            if (diamondCount > Client.Ins.Player.Diamond)
            {
                // Goes back to whichever main board is open, checked in this order, before opening
                // the diamond shop.
                if (SingleUiBehaviour<MainDialog>.Ins)
                {
                    UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
                }
                else if (SingleUiBehaviour<HomeMainBoard>.Ins)
                {
                    UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
                }
                else if (SingleUiBehaviour<SubisLandMainDialog>.Ins)
                {
                    UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup);
                }

                DiamondShopDialog.Show();
                return false;
            }

            Client.Ins.Item.FindItemByType(ItemType.Diamond).ChangeAmount(-diamondCount);
            TaskEvent.EventOnUseDiamond.Trigger(diamondCount);
            // The null-conditional call leaves out only the refresh event if that event is null;
            // the task event is always triggered.
            PlayerModule.EventOnRefreshCoinDiamond?.Trigger();
            return true;
        }

        public void GetExchangeReward(string orderId, Action<int> cb = null)
        {
            var arg = new JObject
            {
                {"orderId", orderId}
            };
            Client.Ins.NewNetWork.Req("Vip.ExchangeExp", arg, true, ret =>
            {
                // Stays 0 on failure, so cb receives 0 when the exchange fails.
                int exp = 0;
                if (ret.Success)
                {
                    exp = (ret.Ret as JObject)["addExp"].OptInt();
                    // Added locally through AddExp, not through a server refresh of level and
                    // experience.
                    AddExp(exp);
                }

                cb?.Invoke(exp);
            });
        }

        public void GMAddExp(int amount)
        {
            var arg = new JObject
            {
                {"amount", amount}
            };
            Client.Ins.NewNetWork.Req("Vip.GMAddExp", arg, false, ret =>
            {
                if (ret.Success)
                {
                    // Applies the server's reply the same way as the other requests, with no delay
                    // flag.
                    RefreshVIPLevel(ret.Ret as JObject);
                }
            });
        }

        #endregion

        #region Event handler

        void OnVIPLevelChange(int oldLevel, int newLevel)
        {
            Debug.LogError($"vip升级{oldLevel}->{newLevel}");
            // While a guide is running, this returns before EventOnVIPLevelChange, so listeners
            // miss this level change.
            if (!CheckVIPDialogCanShow())
            {
                return;
            }

            // The level-up dialog is queued only when the VIP dialog is closed; an open VIP dialog
            // relies on the event instead.
            if (SingleUiBehaviour<VIPDialog>.Ins == null)
            {
                WaitForShowLvUpDialog();
            }

            EventOnVIPLevelChange.Trigger(oldLevel, newLevel);
        }

        void OnVIPExpChange(int oldLevel, int newLevel, int addExp)
        {
            // As with level changes, EventOnVIPExpChange is also skipped while a guide runs.
            if (!CheckVIPDialogCanShow())
            {
                return;
            }
            
            // A set delay takes precedence and is used up here; any extraData is kept for the next
            // change.
            if (getExpDialogDelay)
            {
                getExpDialogDelay = false;
            }
            else if (extraData != null)
            {
                GetVIPExpDialog.Show(addExp, null, extraData);
                extraData = null;
            }
            else
            {
                GetVIPExpDialog.Show(addExp, null, null);
            }

            EventOnVIPExpChange.Trigger(oldLevel, newLevel, addExp);
        }

        #endregion
    }
}
