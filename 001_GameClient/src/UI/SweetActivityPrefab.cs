/*
 * Drives the sweet activity tab, filling the countdown text, friend help label and two scrollers
 * from Client.Ins.SweetInvention whenever Refresh runs. While enabled, it registers handlers on
 * InventionModule events and a time callback, so the module can trigger each refresh again later;
 * OnDisable removes the same set. Reward tip bubbles are cloned from template objects into
 * TipBubbles and scaled in with DOTween. A bubble is removed after ShowTimes seconds by the Update
 * timer, by a callback handed to the bubble, or by ClickHideParent. The ItemTaskReward field holds
 * a single clone, and each new bubble first hides that one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using OSA;
using UI.SweetTips;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class SweetActivityPrefab : ActivityPrefab
    {
        [Header("活动倒计时")]
        public Text TxtRemain;

        [Header("好友帮助")]
        public Text TxtHelp;

        public GameObject HelpLight;

        [Header("图鉴相关")]
        public SimpleScroller BookScroll;

        public SimpleScroller TaskScroll;

        [Header("气泡相关")]
        public GameObject TipBubble_Task;

        public GameObject TipBubble_CreateText;

        public GameObject TipBubble_CreateOrder;
        public GameObject TipBubbles;

        public GameObject ObjBtnGoto;

        private GameObject ItemTaskReward;

        /// <summary>
        /// Holds the pop-in tween started in PlayUpState, so HideRewardBoxMap can kill it before
        /// scaling the bubble out.
        /// </summary>
        private Tweener Twe;
        
        /// <summary>
        /// Number of seconds a bubble stays up before Update hides it. The same value is passed to
        /// the CreateText and CreateOrder bubbles through BindData.
        /// </summary>
        private int ShowTimes = 5;
        /// <summary>
        /// Set to true when a bubble is shown, and cleared by Update or ClickHideParent; totalTimer
        /// only advances while this is true.
        /// </summary>
        private bool isCanCalc;
        private float totalTimer;

        public override void Refresh()
        {
            base.Refresh();
            InitData();
        }

        void OnEnable()
        {
            // Every registration here has a matching Remove in OnDisable, so a disabled tab stops
            // receiving module events and time ticks.
            InventionModule.SweetHelpEvent.Register(OnEvent);
            InventionModule.SweetTaskEvent.Register(OnEvent);
            InventionModule.SweetBookEvent.Register(OnEvent);
            Client.Ins.SweetInvention.AddTimeAction(RefreshRemainTime);
            InventionModule.SweetUpTaskBubbleEvent.Register(SweetUpTaskBubbleEvent);
            InventionModule.SweetUpItemBubbleEvent.Register(SweetUpItemBubbleEvent);
            InventionModule.RefreshFriendSendStateEvent.Register(RefreshFriendSendStateEvent);
        }

        void OnDisable()
        {
            InventionModule.SweetHelpEvent.Remove(OnEvent);
            InventionModule.SweetTaskEvent.Remove(OnEvent);
            InventionModule.SweetBookEvent.Remove(OnEvent);
            Client.Ins.SweetInvention.RemoveTimeAction(RefreshRemainTime);
            InventionModule.SweetUpTaskBubbleEvent.Remove(SweetUpTaskBubbleEvent);
            InventionModule.SweetUpItemBubbleEvent.Remove(SweetUpItemBubbleEvent);
            InventionModule.RefreshFriendSendStateEvent.Remove(RefreshFriendSendStateEvent);
        }

        /// <summary>
        /// A single handler serves three events; it compares the event instance to choose which
        /// part of the tab to refresh.
        /// </summary>
        void OnEvent(ClientEvent eve, params object[] args)
        {
            if (InventionModule.SweetTaskEvent == eve)
            {
                RefreshTaskUI();
            }
            else if (InventionModule.SweetBookEvent == eve)
            {
                RefreshBookUI();
            }
            else if (InventionModule.SweetHelpEvent == eve)
            {
                RefreshFriendHelp();
            }
        }

        private void Update()
        {
            if (isCanCalc)
            {
                totalTimer += Time.deltaTime;
                // At 60 fps, deltaTime is about 0.0167, so roughly 300 frames reach 5 seconds. The
                // flag and timer are reset before hiding, so the hide fires only once.
                if (totalTimer >= this.ShowTimes)
                {
                    isCanCalc = false;
                    totalTimer = 0;
                    HideRewardBoxMap();
                }
            }
        }

        private void InitData()
        {
            // Fills every section; Refresh calls this after the base refresh.
            RefreshRemainTime();
            RefreshBookUI();
            RefreshTaskUI();
            RefreshFriendHelp();
        }

        public void OnClickGotoBag()
        {
            // The guide step 6 call with a close-other-page callback runs before the bag dialog
            // opens, and the plain step 6 call runs after it.
            Client.Ins.Guide.Guide25.NextGuide(6,()=>{Client.Ins.Guide.Guide25.CloseOtherPage();});
            SweetBagDialog.Show();
            Client.Ins.Guide.Guide25.NextGuide(6);
        }

        public void OnClickGotoHelp() { SweetHelpDialog.Show(); }

        public void OnClickTip() { SweetTipDialog.Show("SweetActivityPrefab"); }

        public void OnFaceBooKClick()
        {
            Client.Ins.Native.OpenOtherApp("facebook", "FACEBOOK_PAGE_ID");
        }

        public void OnDiscordClick()
        {
            Client.Ins.Native.OpenOtherApp("discord", "DISCORD_INVITE_CODE");
        }

        private void RefreshRemainTime()
        {
            // At zero or below, the label is not updated. Instead the activity dialog switches to
            // the Calendar tab and closes each sweet dialog whose Ins is set.
            var timer = Client.Ins.SweetInvention.RemainTime;
            if (timer <= 0)
            {
                if (ActivityDialog.Ins)
                {
                    ActivityDialog.Ins.RefreshCurrentShowTab();
                    ActivityDialog.Ins.ChooseTab(ActivityType.Calendar);
                }
                if (SweetTipDialog.Ins)
                {
                    SweetTipDialog.Ins.OnClickClose();
                }
                if (SweetHelpDialog.Ins)
                {
                    SweetHelpDialog.Ins.CloseDialog();
                }
                if (SweetBagDialog.Ins)
                {
                    SweetBagDialog.Ins.CloseDialog();
                }
            }
            else
            {
                TxtRemain.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(timer, false);
            }
        }

        public void RefreshFriendSendStateEvent(ClientEvent clientEvent, object[] args)
        {
            //刷新主界面发包状态
            RefreshFriendHelp();
        }

        private void RefreshFriendHelp()
        {
            // The counts are read inside the callback, so the label shows _sendInfo as it stands
            // after GetReceive responds.
            Client.Ins.SweetInvention.GetReceive((isSuccess) =>
            {
                Vector2 point = GetNoRecieved(Client.Ins.SweetInvention._sendInfo);
                TxtHelp.text = string.Format("{0} ({1}/{2})", LocalizedUtil.T("ActivitySweet_FriendHelp1"), point.x, point.y);
                HelpLight.SetActive(IsShowFriendHelpLight());
            });
        }

        /// <summary>
        /// Packs the unreceived count and the total into a Vector2. For example, 5 entries with 2
        /// received give (3,5), shown as "(3/5)"; an empty list gives (0,0).
        /// </summary>
        private Vector2 GetNoRecieved(List<SweetFriendSendInfo> data)
        {
            List<SweetFriendSendInfo> l = new List<SweetFriendSendInfo>();
            for (int i = 0; i < data.Count; i++)
            {
                if (!data[i].Recieved) { l.Add(data[i]); }
            }

            return new Vector2(l.Count, data.Count);
        }

        /// <summary>
        /// Returns true when any entry is unreceived, which matches GetNoRecieved returning x &gt;
        /// 0; an empty list returns false.
        /// </summary>
        private bool IsShowFriendHelpLight()
        {
            if (Client.Ins.SweetInvention._sendInfo.Count > 0)
            {
                for (int i = 0; i < Client.Ins.SweetInvention._sendInfo.Count; i++)
                {
                    if (!Client.Ins.SweetInvention._sendInfo[i].Recieved) { return true; }
                }
            }

            return false;
        }

        private void RefreshTaskUI()
        {
            var lsit = Client.Ins.SweetInvention.TaskList;
            TaskScroll.SetDatas(lsit);
        }

        private void RefreshBookUI()
        {
            // Builds one index per row of three items. With 7 items, i = 0, 1, 2 pass (0, 3, 6 <
            // 7), giving 3 rows; with 0 items the list is empty. The scroller receives row
            // indices, not items.
            var list = Client.Ins.SweetInvention.GetItemDataByType(ESweetItemType.Sweet);
            var ll = new List<int>();
            for (int i = 0; i * 3 < list.Count; i++)
            {
                ll.Add(i);
            }

            BookScroll.SetDatas(ll);
        }

        public void SweetUpTaskBubbleEvent(ClientEvent clientEvent, object[] args)
        {
            // Expects args as (Vector3 position, string type). A different layout fails at the
            // cast.
            var pos = (Vector3) args[0];
            var path = (string) args[1];
            LookTaskReward(null, pos, path);
        }

        public void SweetUpItemBubbleEvent(ClientEvent clientEvent, object[] args)
        {
            // Expects args as (SweetItemData, Vector3 position, string type).
            var lItemData = (SweetItemData) args[0];
            var pos = (Vector3) args[1];
            var path = (string) args[2];
            LookTaskReward(lItemData, pos, path);
        }

        /// <summary>
        /// Any current bubble is first scaled out and destroyed, then a new clone is made in the
        /// callback. The type must be exactly "Task", "CreateText" or "CreateOrder"; any other
        /// value leaves TipBubbles active but empty.
        /// </summary>
        public void LookTaskReward(SweetItemData data, Vector3 taskReward, string type)
        {
            TipBubbles.SetActive(true);
            HideRewardBoxMap(() =>
            {
                // The hide completion sets TipBubbles inactive, so it has to be activated again
                // here before the clone is added.
                TipBubbles.SetActive(true);
                if (type == "Task")
                {
                    // The template is scaled to zero instantly so the clone starts invisible and
                    // PlayUpState can pop it in.
                    TipBubble_Task.transform.DOScale(Vector3.zero, 0f);
                    ItemTaskReward = Instantiate(TipBubble_Task, TipBubbles.transform);
                    PlayUpState(taskReward);
                    isCanCalc = true;
                }
                else if (type == "CreateText")
                {
                    TipBubble_CreateText.transform.DOScale(Vector3.zero, 0f);
                    ItemTaskReward = Instantiate(TipBubble_CreateText, TipBubbles.transform);
                    PlayUpState(taskReward);
                    isCanCalc = true;
                    // The bubble receives the display time and a callback that hides it through
                    // the same animated path.
                    ItemTaskReward.GetComponent<TipBUbble_CreateText>().BindData(data, ShowTimes, () => { HideRewardBoxMap(); });
                }
                else if (type == "CreateOrder")
                {
                    TipBubble_CreateOrder.transform.DOScale(Vector3.zero, 0f);
                    ItemTaskReward = Instantiate(TipBubble_CreateOrder, TipBubbles.transform);
                    PlayUpState(taskReward);
                    isCanCalc = true;
                    ItemTaskReward.GetComponent<TipBubble_CreateOrder>().BindData(data, ShowTimes, () => { HideRewardBoxMap(); });
                }
            });
        }

        private void PlayUpState(Vector3 taskReward)
        {
            // Places the bubble 1.2 world units above the given position.
            ItemTaskReward.transform.position = new Vector3(taskReward.x, taskReward.y + 1.2f, taskReward.z);
            // Overshoots to a scale of 1.2 over 0.3 s, then settles to 1 over 0.05 s.
            Twe = ItemTaskReward.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).OnComplete(() => { ItemTaskReward.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f); });
        }

        public void HideRewardBoxMap(Action cb = null)
        {
            // Once Destroy has run, Unity's == treats ItemTaskReward as null, so a later call
            // takes the else branch and runs cb at once.
            if (ItemTaskReward != null)
            {
                Twe?.Kill();
                ItemTaskReward.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).OnComplete(() =>
                {
                    Destroy(ItemTaskReward);
                    TipBubbles.SetActive(false);
                    // The callback runs only after the 0.3 s scale-out finishes and the clone is
                    // destroyed.
                    cb?.Invoke();
                });
            }
            else
            {
                cb?.Invoke();
            }
        }
        
        public void ClickHideParent()
        {
            // Removes every child at once without animation, including any clone still referenced
            // by ItemTaskReward.
            for (int i = 0; i < TipBubbles.transform.childCount; i++)
            {
                Destroy(TipBubbles.transform.GetChild(i).gameObject);
            }

            // Stops the Update timer so a later hide does not fire for a bubble that is already
            // gone.
            isCanCalc = false;
            totalTimer = 0;
            TipBubbles.SetActive(false);
        }
    }
}
