/*
 * A two-tab friend dialog. The "Add" tab lists recommended friends, or the results of a name
 * search, and the "Manager" tab lists current friends. Show passes the starting tab as the first
 * argument, and OnUIShow switches on the matching toggle. The shared flag _isSelect records
 * whether a search has succeeded in this session, and it decides which list the Add tab, the
 * batch-refresh button and the add-all button work with. A one-second repeating UpdateTime drives
 * the cooldown labels for refreshing recommendations and for searching, and it stops itself once
 * no countdown is left. OnUIShow registers a friend-deleted listener, and OnUIClose removes it, so
 * the counts and the manager list stay current while the dialog is open.
 */
using FX;
using GameClient;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class FriendManagerDialog : SingleUiBehaviour<FriendManagerDialog>
    {
        //背景按钮
        public Image Mask;
        public Transform Main;

        public Toggle togManager;// 好友管理
        public Toggle togAdd;// 添加好友
        private bool canInt = true;
        //可添加好友列表
        [Header("简单列表")]
        public OSA.SimpleScroller scollerAdd;
        //好友管理
        public OSA.SimpleScroller scrollMgr;
        //好友管理列表
        List<int> FriendsID = new List<int>();
        private JObject FriendObject;
        private JArray FriendJArrayObject;

        //查找好友
        [Header("查询好友")]
        public InputField InputSearch;
        public GameObject BtnSearch;
        public Text TxtSearchCount;
        EFriendSearchType ViewType = EFriendSearchType.Add;
        private string _searchKey = "";

        //文本提示
        [Header("信息")]
        public Text Text_MyID;//玩家ID
        public Text Text_Amount_Show;//显示数量
        public Text Text_Amount_Hide;//隐藏数量
        //刷新好友的提示
        [Header("推荐好友")]
        public Text Text_ReferralFriendTimes;
        public Text Text_Describe;

        [Header("换一批")]
        public GameObject BtnRefresh;
        public GameObject BtnAddGrey;
        bool _isSelect = false;

        public static void Show(EFriendSearchType type)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/FriendManagerDialog" }, type);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
            // Each opening starts out in recommendation mode, even if an earlier session had
            // searched.
            _isSelect = false;
            Text_MyID.text = LocalizedUtil.T("UI_FRIENDMANAGERDIALOG_ONUISHOW") + Client.Ins.Player.Me.ID.ToString();
            RefreshFriendAmount();
            // Clears the flag before CheckOpenRefreshCountDown so the repeating timer is always
            // restarted on show.
            _isUpdateTime = false;

            ViewType = (EFriendSearchType)args[0];
            CheckOpenRefreshCountDown();

            if (ViewType == EFriendSearchType.Add)
            {
                togAdd.isOn = true;
            }
            else
            {
                togManager.isOn = true;
            }

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            RegisterEvent();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            CancelEvent();
        }

        void RegisterEvent()
        {
            // Must be paired with the Remove in CancelEvent, or a closed dialog would keep getting
            // callbacks.
            FriendModule.EventOnDeleteFriend.Register(OnEventChangeMyFriend);
        }

        void CancelEvent()
        {
            FriendModule.EventOnDeleteFriend.Remove(OnEventChangeMyFriend);
        }

        void OnEventChangeMyFriend(ClientEvent even, params object[] args)
        {
            RefreshFriendAmount();
            // Only the manager list shows current friends, so the Add tab only needs its count
            // refreshed.
            if (ViewType != EFriendSearchType.Add)
            {
                RefreshManagerListUI();
            }
        }

        bool _isUpdateTime = false;
        /// <summary>
        /// Guards against stacking several InvokeRepeating timers; UpdateTime clears the flag when
        /// it stops itself.
        /// </summary>
        void CheckOpenRefreshCountDown()
        {
            if (_isUpdateTime)
                return;
            _isUpdateTime = true;
            InvokeRepeating(nameof(UpdateTime), 0, 1);
        }

        /// <summary>
        /// Runs every second. In search mode, or once the recommend countdown reaches 0, only the
        /// search cooldown keeps the timer alive. Example: recommend 5, search 0 keeps ticking;
        /// recommend 0, search 3 ticks three more times, then CancelInvoke runs.
        /// </summary>
        void UpdateTime()
        {
            bool cancel = _isSelect;
            if (!_isSelect)
            {
                int shareTimeCount = Client.Ins.Friend.RecommendedFriendTimeCountDow;
                string shareTxt = shareTimeCount <= 0 ? LocalizedUtil.T("UI_FRIENDMANAGERDIALOG_REFRESHFRIENDTIME") : $"{LocalizedUtil.T("UI_FRIENDMANAGERDIALOG_REFRESHFRIENDTIME")}({shareTimeCount})";
                if (Text_ReferralFriendTimes.text != shareTxt)
                {
                    Text_ReferralFriendTimes.text = shareTxt;
                }
                if (shareTimeCount <= 0)
                {
                    cancel = true;
                }
            }

            int shareFriendTimeCount = Client.Ins.Friend.SearchFriendTimeCountDown;
            string friendTxt = $"{shareFriendTimeCount}s";
            bool activeSelf = shareFriendTimeCount > 0;
            if (activeSelf)
            { 
                TxtSearchCount.text = friendTxt;
            }
            // Compares before SetActive so the object is only toggled when its state really
            // changes.
            if (activeSelf != TxtSearchCount.gameObject.activeSelf)
            {
                TxtSearchCount.gameObject.SetActive(activeSelf);
            }
            // Keeps BtnSearch visible exactly when the search cooldown is over, the opposite of
            // the countdown label.
            if (activeSelf == BtnSearch.activeSelf)
            {
                BtnSearch.SetActive(!activeSelf);
            }
            if (!activeSelf && cancel)
            {
                _isUpdateTime = false;
                CancelInvoke(nameof(UpdateTime));
            }
        }

        // 页签按钮的回调函数
        public void OnTabBtnClick(bool isOn, string arg)
        {
            if (!isOn)
                return;
            // arg is the tab's enum value written as an integer string; int.Parse throws on
            // anything else.
            ViewType = (EFriendSearchType)int.Parse(arg);
            if (ViewType == EFriendSearchType.Add)
            {
                //之前点击过后，或者在倒计时内
                if (_isSelect || Client.Ins.Friend.RecommendedFriendTimeCountDow >= 0)
                {
                    RefreshSearchListUI();
                }
                else
                {
                    RefreshFriendReq();
                }
            }
            else
            {
                RefreshManagerListUI();
            }
        }

        // 添加好友页面的 UI 刷新
        public void RefreshSearchListUI()
        {
            // The change-batch button is hidden in search mode, and the check skips a redundant
            // SetActive.
            if (BtnRefresh.activeSelf == _isSelect)
            {
                BtnRefresh.SetActive(!_isSelect);
            }
            Text_Describe.text = _isSelect ? LocalizedUtil.T("SELECT_RESULT") : LocalizedUtil.T("RECOMMEND_RESULT");
            EFriendType type = _isSelect ? EFriendType.SearchFriend : EFriendType.RecommondFriend;
            var friends = Client.Ins.Friend.GetFriendListByType(type);
            scollerAdd.SetDatas(friends);
            // Shows the grey add-all button when no entry of this list is left without a request.
            BtnAddGrey.SetActive(Client.Ins.Friend.GetUnApplyIds(type).Count == 0);
        }
        // 好友管理页面的 UI 刷新
        private void RefreshManagerListUI()
        {
            var friends = Client.Ins.Friend.GetFriendListByType(EFriendType.Friend);
            scrollMgr.SetDatas(friends);
        }
        private void RefreshFriendAmount()
        {
            // The count is read from the FriendDialog singleton, while the maximum comes from the
            // friend model.
            int count = FriendDialog.Ins.FriendAmount;
            Text_Amount_Show.text = string.Format(LocalizedUtil.T("Friend_Manage"), count, Client.Ins.Friend.FriendAmountMax);
            Text_Amount_Hide.text = string.Format(LocalizedUtil.T("Friend_Manage"), count, Client.Ins.Friend.FriendAmountMax);
        }

        public void OnClickChangeBatch()
        {
            if (_isSelect)
                return;
            // Any countdown above 0 blocks a new batch and shows a cooldown tip instead.
            if (Client.Ins.Friend.RecommendedFriendTimeCountDow > 0)
            {
                CommonTip.Show(LocalizedUtil.T("UI_FRIENDMANAGERDIALOG_ONCLICKCHANGEBATCH"));
                return;
            }

            RefreshFriendReq();            
        }

        void RefreshFriendReq()
        {
            Client.Ins.Friend.GetReferFriendList(ret =>
            {
                if (ret)
                {
                    // Restarts the timer if it had stopped, so the new countdown is shown again.
                    CheckOpenRefreshCountDown();
                    RefreshSearchListUI();
                }
            });
        }

        public void OnClickSearch()
        {
            if (Client.Ins.Friend.SearchFriendTimeCountDown > 0)
            {
                CommonTip.Show(LocalizedUtil.T("UI_FRIENDMANAGERDIALOG_ONCLICKCHANGEBATCH"));
                return;
            }
            // Empty text, or the same text as the last search, sends nothing. _searchKey is stored
            // before the reply arrives, so retrying the same text after a failed search is also
            // ignored.
            if (InputSearch.text == "" || _searchKey == InputSearch.text)
                return;
            _searchKey = InputSearch.text;
            Client.Ins.Friend.SearchUsers(_searchKey, ret =>
            {
                if (ret)
                {
                    //查询成功
                    _isSelect = true;
                    CheckOpenRefreshCountDown();
                    RefreshSearchListUI();
                }
            });
        }

        public void OnClickAllAdd()
        {
            // Requests go to whichever list is on screen, and the UI is refreshed only on success.
            EFriendType type = _isSelect ? EFriendType.SearchFriend : EFriendType.RecommondFriend;
            Client.Ins.Friend.RequestByIds(type, ret =>
            {
                if (ret)
                {
                    RefreshSearchListUI();
                }
            });
        }

        public void ClickOnClose()
        {
            // Back runs only when the close effect ends, so the popup animates out before the UI
            // stack pops.
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () => { UIMod<ModMenu>.Ins.Back(); });
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }
    }
}
