/*
 * Runs the joined-guild popup with three tabs (info, help and chat). SelectDialog switches tabs:
 * it hides the old tab's node and label, calls its leave hook, then shows the new tab and calls
 * its enter hook. Opening the popup deactivates every tab node, selects the info tab, resets the
 * help bubbles, fills the left panel and subscribes the red-point handlers; closing unsubscribes
 * them again. The help and chat tabs reload from the guild client through callbacks, throttled by
 * a per-tab timestamp array. Help-button greying and the two error bubbles depend on cached lists
 * of requestable items and on the remaining cooldowns.
 */
using System.Collections.Generic;
using UnityEngine;
using XUI;
using Poolings;
using DG.Tweening;
using UnityEngine.UI;
using Util;
using Spine.Unity;
using GameClient;
using GameClient.Guild;
using System.Linq;
using System;
using NaughtyAttributes;
using FX;

namespace UI
{
    public class GuildJoinedDialog : SingleUiBehaviour<GuildJoinedDialog>
    {
        /// <summary>
        /// Each value from Info onward is used directly as an index into DialogNodes, EnableLabels
        /// and lastRefreshTime, so the inspector arrays must list the tabs in this order; None (-1)
        /// marks that no tab has been selected yet.
        /// </summary>
        private enum DialogType
        {
            None = -1,
            Info = 0,
            Help,
            Chat,
        }

        DialogType currentDialogType = DialogType.None;
        /// <summary>
        /// Time.realtimeSinceStartup stamps of the last reload, one slot per tab (Info 0, Help 1,
        /// Chat 2); every slot starts at 0 and is written by RefreshHelpDialog, RefreshChatDialog
        /// and Update.
        /// </summary>
        float[] lastRefreshTime = new float[3];

        #region 页面管理

        [Foldout("主界面")]
        public Image mask;
        [Foldout("主界面")]
        public Transform main;

        #region 左侧面板

        [Foldout("主界面"), Header("左侧徽章")]
        public GuildIcon leftIcon;
        [Foldout("主界面"), Header("左侧公会名")]
        public Text leftGuildName;

        #endregion


        #region 页面管理

        [Header("界面节点"), Foldout("主界面")]
        public GameObject[] DialogNodes;

        [Header("标签选中状态"), Foldout("主界面")]
        public GameObject[] EnableLabels;

        #endregion

        #endregion

        #region 信息界面

        [Header("信息页面"), Foldout("信息页面")]
        public GuildJoinedDialogInfoWindow JoinedDialogInfoWindow;

        #endregion

        #region 互助界面

        [Header("气泡"), Foldout("互助界面")]
        public GameObject speedBubble;
        [Header("气泡"), Foldout("互助界面")]
        public GameObject cropBubble;
        [Header("气泡文本"), Foldout("互助界面")]
        public Text speedBubbleText;
        [Header("气泡文本"), Foldout("互助界面")]
        public Text cropBubbleText;
        Tween speedBubbleAni;
        Tween cropBubbleAni;
        bool speedIsShowing = false;
        bool cropIsShowing = false;

        [Header("求助按钮"), Foldout("互助界面")]
        public Image speedBtnImg;
        [Header("求助按钮"), Foldout("互助界面")]
        public Image cropBtnImg;
        [Header("消息"), Foldout("互助界面")]
        public OSA.SimpleScroller msgScroller;
        [Header("顶部收集栏"), Foldout("互助界面")]
        public Transform topCollectListParent;
        [Foldout("互助界面")]
        public GameObject topCollectItemPrefab;
        [Header("上层红点"), Foldout("互助界面")]
        public GameObject helpRedPointUp;
        [Header("下层红点"), Foldout("互助界面")]
        public GameObject helpRedPointDown;
        /// <summary>
        /// Filled by RefreshReqHelpButton and read by OnClickSpeed and OnClickCrop, which pass them
        /// on to the request dialog; an empty list keeps the matching button grey.
        /// </summary>
        List<GuildHelpData> canSpeedList;
        List<GuildHelpData> canCropList;

        #endregion

        #region 聊天界面

        [Header("滚动视图"), Foldout("聊天页面")]
        public ScrollRect chatScrollView;
        [Header("消息预制体"), Foldout("聊天页面")]
        public GameObject msgPrefab;
        [Header("输入框"), Foldout("聊天页面")]
        public InputField chatInputField;

        [Header("上层红点"), Foldout("聊天页面")]
        public GameObject chatRedPointUp;
        [Header("下层红点"), Foldout("聊天页面")]
        public GameObject chatRedPointDown;

        #endregion

        /// <summary>
        /// Seconds between the automatic chat reloads checked in Update.
        /// </summary>
        public const int cStayRefreshInterval = 600;
        /// <summary>
        /// Seconds within which a repeat reload of the current tab is skipped; a stamp at 100 s
        /// blocks reloads until 115 s.
        /// </summary>
        public const int cMinRefreshInterval = 15;

        #region 红点

        void InitRedPoint()
        {
            // Added on every open and removed in ResetRedPoint on close, so reopening the popup
            // does not leave a second copy of each handler subscribed.
            Client.Ins.Guild.guildJoinedMsgNotify.OnChange += IsMsgRedPointShow;
            Client.Ins.Guild.guildJoinedHelpNotify.OnChange += IsHelpRedPointShow;
            Client.Ins.Guild.guildJoinedChatNotify.OnChange += IsChatRedPointShow;
        }

        void ResetRedPoint()
        {
            Client.Ins.Guild.guildJoinedMsgNotify.OnChange -= IsMsgRedPointShow;
            Client.Ins.Guild.guildJoinedHelpNotify.OnChange -= IsHelpRedPointShow;
            Client.Ins.Guild.guildJoinedChatNotify.OnChange -= IsChatRedPointShow;
        }

        #endregion

        #region UI管理

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Guild/GuildJoinedDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // SetData runs before the pop-in effect, so the tabs and the left panel are already
            // filled when the animation plays.
            SetData();
            Singleton<EffectManager>.Ins.PopupDialogShow(main, mask, null);
            
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            DespawnChatItem();
            JoinedDialogInfoWindow.OnClose();
            ResetRedPoint();
        }

        void SetData()
        {
            // InitAllDialog selects and enters the info tab first; the red-point handlers are
            // hooked only after the tabs are set up.
            InitAllDialog();
            RefreshGuildInfo();
            InitRedPoint();
        }

        /// <summary>
        /// 刷新左侧面板
        /// </summary>
        public void RefreshGuildInfo()
        {
            // Reads the live guild info on each call, which is why GuildJoinedDialogInfoEdit calls
            // this after a successful update to show the new badge and name.
            leftIcon.SetData(Client.Ins.Player.Me.GuildInfo.background, Client.Ins.Player.Me.GuildInfo.icon);
            leftGuildName.text = Client.Ins.Player.Me.GuildInfo.name;
        }

        /// <summary>
        /// 公告按钮
        /// </summary>
        public void OnClickInfoBtn()
        {
            GuildGoodDialog.Show();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void OnClickClose()
        {
            // Back runs in the close effect's completion callback, after the popup has animated
            // out.
            Singleton<EffectManager>.Ins.PopupDialogClose(main, mask, () => UIMod<ModMenu>.Ins.Back(true));
        }

        #endregion


        #region Dialog管理

        private void InitAllDialog()
        {
            // Every tab node is hidden first, so only the one SelectDialog shows next is active.
            for (int i = 0; i < DialogNodes.Length; i++)
            {
                DialogNodes[i].SetActive(false);
            }
            // InitInfoDialog selects the info tab, so the popup opens on it each time;
            // InitEnterDialog has an empty body.
            InitInfoDialog();
            InitEnterDialog();
            InitHelpDialog();
        }

        /// <summary>
        /// 进入页面
        /// </summary>
        void OnEnter()
        {
            switch (currentDialogType)
            {
                case DialogType.Info:
                    OnEnterInfoDialog();
                    break;
                case DialogType.Help:
                    OnEnterHelpDialog();
                    break;
                case DialogType.Chat:
                    OnEnterChatDialog();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 离开页面
        /// </summary>
        /// <param name="lastType"></param>
        void OnLeave(DialogType lastType)
        {
            switch (lastType)
            {
                case DialogType.Info:
                    OnLeaveInfoDialog();
                    break;
                case DialogType.Help:
                    OnLeaveHelpDialog();
                    break;
                case DialogType.Chat:
                    OnLeaveChatDialog();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs whatever tab is shown. RefreshChatDialog is called before the chat slot is stamped,
        /// as it gates on the current tab's slot; it still skips the reload when another tab was
        /// refreshed under 15 s ago. If the app has run over 600 s, the first frame already fires,
        /// because the slot starts at 0.
        /// </summary>
        private void Update()
        {
            if(Time.realtimeSinceStartup - lastRefreshTime[GALTAVIOUtil.ToInt(DialogType.Chat)] > cStayRefreshInterval)
            {
                RefreshChatDialog();
                lastRefreshTime[GALTAVIOUtil.ToInt(DialogType.Chat)] = Time.realtimeSinceStartup;
            }
        }


        private void OnEnable()
        {
            // Registered while the component is enabled and removed in OnDisable. Help-list
            // refresh events arrive with a non-null event, which lets them bypass the 15 s
            // throttle in RefreshHelpDialog.
            GuildModule.RefreshHelpDialog.Register(RefreshHelpDialog);
            GuildModule.OnSendHelpRequest.Register(OnSendHelpRequest);
            VIPModule.EventOnVIPLevelChange.Register(OnVipLvUp);
        }

        private void OnDisable()
        {
            GuildModule.RefreshHelpDialog.Remove(RefreshHelpDialog);
            GuildModule.OnSendHelpRequest.Remove(OnSendHelpRequest);
            VIPModule.EventOnVIPLevelChange.Remove(OnVipLvUp);
        }
        #endregion


        #region 按钮响应函数

        public void SelectDialog(int type)
        {
            // Skipped on the first selection, when no tab is shown yet, so OnLeave is never called
            // with None.
            if (currentDialogType != DialogType.None)
            {
                var id = GALTAVIOUtil.ToInt(currentDialogType);
                DialogNodes[id].SetActive(false);
                EnableLabels[id].SetActive(false);
                OnLeave(currentDialogType);
            }
            // The new type is stored before OnEnter so the enter hooks and the reload throttles
            // use the new tab's slot; selecting 2 makes RefreshChatDialog test and stamp
            // lastRefreshTime[2].
            currentDialogType = GALTAVIOUtil.ToEnum<DialogType>(type);
            // type indexes the inspector arrays directly with no range check, so it must be 0, 1
            // or 2.
            DialogNodes[type].SetActive(true);
            EnableLabels[type].SetActive(true);
            OnEnter();
        }

        #endregion

        #region 信息界面

        /// <summary>
        /// 初始化信息界面
        /// </summary>
        private void InitInfoDialog()
        {
            JoinedDialogInfoWindow.Init();
            SelectDialog(GALTAVIOUtil.ToInt(DialogType.Info));
        }

        /// <summary>
        /// 进入信息界面的时候
        /// </summary>
        void OnEnterInfoDialog()
        {
            JoinedDialogInfoWindow.EnterShowPage();
        }

        /// <summary>
        /// 离开信息界面的时候
        /// </summary>
        void OnLeaveInfoDialog()
        {

        }

        /// <summary>
        /// 消息红点显示
        /// </summary>
        /// <param name="isShow"></param>
        private void IsMsgRedPointShow(bool isShow)
        {
            JoinedDialogInfoWindow.IsRedPointShow(isShow);
        }
        #endregion

        #region 互助界面

        private void InitHelpDialog()
        {
            HideAllBubble();
            Client.Ins.Guild.CollectSpeedHelp(null);
        }

        void OnEnterHelpDialog()
        {
            // Called without an event, so a return to the tab within 15 s of the previous reload
            // keeps the old list.
            RefreshHelpDialog();
            Client.Ins.Guild.RenewRedPoint(GuildModule.GuildRedPointType.Help);
        }

        void OnLeaveHelpDialog()
        {
            HideAllBubble();
        }

        /// <summary>
        /// vip等级提升
        /// </summary>
        /// <param name="e"></param>
        /// <param name="args"></param>
        private void OnVipLvUp(ClientEvent e, params object[] args)
        {
            // The cooldowns are fetched again first, and RefreshHelpItemHelpTime is triggered from
            // the fetch callback.
            Client.Ins.Guild.GetHelpEnableLeftTime(() =>
            {
                GuildModule.RefreshHelpItemHelpTime.Trigger();
            });
        }

        void IsHelpRedPointShow(bool isShow)
        {
            helpRedPointDown.SetActive(isShow);
            helpRedPointUp.SetActive(isShow);
        }

        void RefreshReqHelpButton()
        {
            // The lists are cached here and reused by OnClickSpeed and OnClickCrop, so clicks act
            // on the state seen at the last refresh.
            canSpeedList = Client.Ins.Guild.GetCanSpeedItemList();
            canCropList = Client.Ins.Guild.GetCanCropList();
            // Greying waits for the cooldown fetch. A button is grey when it has nothing to
            // request or its cooldown is above zero; for example, 3 crop items with 120 s left
            // still greys the crop button.
            Client.Ins.Guild.GetHelpEnableLeftTime(() =>
            {
                UGUIGrey.SetGreyMaterail(speedBtnImg, canSpeedList.Count == 0 || Client.Ins.Guild.speedHelpEnableLeft > 0);
                UGUIGrey.SetGreyMaterail(cropBtnImg, canCropList.Count == 0 || Client.Ins.Guild.cropHelpEnableLeft > 0);
            });
        }

        void RefreshHelpDialog(ClientEvent e = null, params object[] args)
        {
            // An event (e not null) always reloads. A direct call within 15 s of the current tab's
            // stamp returns early; for example, stamp 100 and now 110 gives 10 < 15.
            if (currentDialogType != DialogType.None && Time.realtimeSinceStartup - lastRefreshTime[(int)currentDialogType] < cMinRefreshInterval && e == null)
            {
                return;
            }

            // The stamp goes on the current tab's slot, which is Help when reached from
            // OnEnterHelpDialog.
            lastRefreshTime[(int)currentDialogType] = Time.realtimeSinceStartup;
            RefreshReqHelpButton();
            Client.Ins.Guild.GetGuildHelpList((success) => 
            {
                if (success)
                {
                    // The top strip and the messages are rebuilt only when the fetch succeeded; on
                    // failure the previous items stay.
                    foreach (Transform trans in topCollectListParent.GetChildren())
                    {
                        CommonUIPool.Ins.pool.Despawn(trans.gameObject);
                    }
                    // Only the player's own crop requests get a collect item in the top strip.
                    var items = Client.Ins.Guild.GuildHelpList.Values.ToList().FindAll(it => it.isMe && it.requestType == GuildHelpType.Crop);
                    for (int i = 0; i < items.Count; i++)
                    {
                        CommonUIPool.Ins.pool.Spawn(topCollectItemPrefab, Vector3.zero, topCollectListParent).GetComponent<GuildCollectPropItem>().SetData(items[i]);
                    }
                    var tempList = Client.Ins.Guild.GuildHelpList.Values.ToList(); 
                    // All requests, both the player's own and others', go to the scroller oldest
                    // first by requestTime.
                    tempList.Sort((l, r) => { return l.requestTime.CompareTo(r.requestTime); });
                    msgScroller.SetDatas(tempList);
                }
            });
        }

        void OnSendHelpRequest(ClientEvent e = null, params object[] args)
        {
            // args[0] must be a GuildHelpType. The matching button greys at once, until the next
            // RefreshReqHelpButton judges it again.
            if ((GuildHelpType)args[0] == GuildHelpType.Crop)
            {
                UGUIGrey.SetGreyMaterail(cropBtnImg, true);
            }
            else
            {
                UGUIGrey.SetGreyMaterail(speedBtnImg, true);
            }
        }

        void HideAllBubble()
        {
            HideSpeedBubble();
            HideCropBubble();
        }

        void ShowSpeedBubble(string errorInfo)
        {
            speedIsShowing = true;
            // The running tween is killed without completing it, so an unfinished hide does not
            // fight the new 0.2 s scale-up; the other three bubble methods do the same.
            speedBubbleAni?.Kill(false);
            speedBubbleText.text = errorInfo;
            speedBubbleAni = speedBubble.transform.DOScale(Vector3.one, 0.2f);
        }

        void ShowCropBubble(string errorInfo)
        {
            cropIsShowing = true;
            cropBubbleAni?.Kill(false);
            cropBubbleText.text = errorInfo;
            cropBubbleAni = cropBubble.transform.DOScale(Vector3.one, 0.2f);
        }

        void HideSpeedBubble()
        {
            speedIsShowing = false;
            speedBubbleAni?.Kill(false);
            speedBubbleAni = speedBubble.transform.DOScale(Vector3.zero, 0.2f);
        }

        void HideCropBubble()
        {
            cropIsShowing = false;
            cropBubbleAni?.Kill(false);
            cropBubbleAni = cropBubble.transform.DOScale(Vector3.zero, 0.2f);
        }

        void ClickCrop(string errorInfo)
        {
            // A second click hides the bubble. Showing one bubble hides the other, so at most one
            // bubble is open at a time.
            if (cropIsShowing)
            {
                HideCropBubble();
            }
            else
            {
                ShowCropBubble(errorInfo);
                HideSpeedBubble();
            }
        }

        void ClickSpeed(string errorInfo)
        {
            if (speedIsShowing)
            {
                HideSpeedBubble();
            }
            else
            {
                ShowSpeedBubble(errorInfo);
                HideCropBubble();
            }
        }

        /// <summary>
        /// 求助加速物品
        /// </summary>
        public void OnClickCrop()
        {
            // The cooldown is checked before the empty list. The bubble shows the remaining time
            // formatted by SUtility, followed by a localized suffix, using the same keys as the
            // speed button.
            if (Client.Ins.Guild.cropHelpEnableLeft > 0)
            {
                ClickCrop(SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(Client.Ins.Guild.cropHelpEnableLeft, false) + LocalizedUtil.T("UI_GUILDJOINEDDIALOG_ONCLICKCROP"));
            }
            else if (canCropList.Count == 0)
            {
                ClickCrop(LocalizedUtil.T("UI_GUILDJOINEDDIALOG_ONCLICKCROP_1"));
            }
            else
            {
                HideSpeedBubble();
                // false selects crop requests; OnClickSpeed passes true with the speed list.
                GuildHelpReqItemDialog.Show(false, canCropList);
            }
            
        }

        /// <summary>
        /// 求助加速时间
        /// </summary>
        public void OnClickSpeed()
        {
            if (Client.Ins.Guild.speedHelpEnableLeft > 0)
            {
                ClickSpeed(SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(Client.Ins.Guild.speedHelpEnableLeft, false) + LocalizedUtil.T("UI_GUILDJOINEDDIALOG_ONCLICKCROP"));
            }
            else if(canSpeedList.Count == 0)
            {
                ClickSpeed(LocalizedUtil.T("UI_GUILDJOINEDDIALOG_ONCLICKCROP_1"));
            }
            else
            {
                HideCropBubble();
                GuildHelpReqItemDialog.Show(true, canSpeedList);
            }
        }

        public void OnClickBackGround()
        {
            HideAllBubble();
        }
        #endregion

        #region 聊天界面

        /// <summary>
        /// 初始化聊天界面
        /// </summary>
        void InitEnterDialog()
        {

        }

        /// <summary>
        /// 进入聊天界面
        /// </summary>
        void OnEnterChatDialog()
        {
            RefreshChatDialog();
            Client.Ins.Guild.RenewRedPoint(GuildModule.GuildRedPointType.Chat);
        }

        /// <summary>
        /// 离开聊天界面
        /// </summary>
        void OnLeaveChatDialog()
        {

        }

        /// <summary>
        /// 聊天的小红点
        /// </summary>
        /// <param name="isShow"></param>
        void IsChatRedPointShow(bool isShow)
        {
            chatRedPointUp.SetActive(isShow);
            chatRedPointDown.SetActive(isShow);
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        public void OnClickSendMsg()
        {
            // Empty input sends nothing, and the field is cleared only inside the send callback.
            if(!chatInputField.text.IsNullOrEmpty())
            {
                Client.Ins.Guild.guildChat.SendMsg(chatInputField.text, (newMsg) =>
                {
                    // The new message is appended as the last child, at the bottom, without
                    // reloading the whole list.
                    CommonUIPool.Ins.pool.Spawn(msgPrefab, Vector3.zero, chatScrollView.content.transform).GetComponent<GuildChatItem>().SetData(newMsg);
                    // The layout is rebuilt at once so the content height includes the new item;
                    // the scroll to 0, the bottom, is then delayed by 0.1 s.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(chatScrollView.content.rectTransform());
                    Singleton<Utility>.Ins.Delay(() => {
                        chatScrollView.verticalNormalizedPosition = 0;
                    }, 0.1f);
                    chatInputField.text = null;
                });
            }
        } 

        /// <summary>
        /// 刷新聊天消息
        /// </summary>
        public void RefreshChatDialog()
        {
            // This is the same 15 s gate as in RefreshHelpDialog, but with no event bypass. It
            // tests the current tab's slot, so when called from Update the result depends on which
            // tab is open.
            if (currentDialogType != DialogType.None && Time.realtimeSinceStartup - lastRefreshTime[(int)currentDialogType] < cMinRefreshInterval)
            {
                return;
            }
            lastRefreshTime[(int)currentDialogType] = Time.realtimeSinceStartup;
            Client.Ins.Guild.guildChat.GetMsg((list) =>
            {
                // Old items are despawned inside the callback, so the previous messages stay
                // visible until the new list arrives.
                DespawnChatItem();
                // Items are spawned back to front: list[Count-1] becomes the first child at the
                // top and list[0] the last, at the bottom where the view is scrolled to.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var obj = CommonUIPool.Ins.pool.Spawn(msgPrefab, Vector3.zero, chatScrollView.content.transform);
                    obj.GetComponent<GuildChatItem>().SetData(list[i]);
                    obj.transform.localScale = Vector3.one;
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(chatScrollView.content.rectTransform());
                Singleton<Utility>.Ins.Delay(() => {
                    chatScrollView.verticalNormalizedPosition = 0;
                },0.1f);
            });
        }

        private void DespawnChatItem()
        {
            if(chatScrollView.content.transform.childCount > 0)
            {
                CommonUIPool.Ins.pool.DespawnAll(msgPrefab);
            }
        }
        #endregion
    }
}
