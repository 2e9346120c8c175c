/*
 * Shows one map page of ten levels, with star-total reward boxes and a sliding detail panel.
 * OnUIShow syncs the module's level state, then JumpNewestMap picks the newest map and the slot of
 * CurLevel, and UpdateMap builds the nodes, rewards and arrow buttons. Selecting a node walks the
 * marker along a path, zooms the map and slides the HomeCallForIdeasContent panel in; a background
 * tap or Hide slides it out and redraws the page. selectMap and selectIndex give the selected
 * level number, and isShowing blocks new selections while an animation runs.
 */
using GameClient;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XUI;
using System.Linq;

namespace UI {
    public class HomeCallForIdeasMapBoard : SingleUiBehaviour<HomeCallForIdeasMapBoard>
    {
        [Header("地图")]
        public Transform Map;
        public Transform trMapPos;
        public Transform trMapRoot;
        public GameObject prefabMapItem;
        public Text txtMapName;
        public HomeCallForIdeasXhm xhm;

        [Header("奖励")]
        public Image imgProgress;
        public Transform[] boxs;
        public GameObject[] lights;
        public HomeCallForIdeasContent rightContent;

        [Header("左右按钮")]
        public GameObject btnLeft;
        public GameObject btnRight;

        [Space(10)]
        public Text txtProsperity;
        public GameObject[] NeedHideGos;

        /// <summary>
        /// Created from the trMapPos children on the first UpdateMap and reused for every page;
        /// slot i shows level i + 1 of the page.
        /// </summary>
        private List<HomeCallForIdeasMapItem> _mapItems = new List<HomeCallForIdeasMapItem>();
        //右侧地地图显示的地图ID
        private int selectMap = 1;
        private float rightShowPosX;
        private float rightHidePosX;

        private int selectIndex;
        /// <summary>
        /// Star total of the page's ten levels, cached by UpdateReward and checked by
        /// OnBtnBtnReward.
        /// </summary>
        private int allStar;
        /// <summary>
        /// True while the marker or panel is animating; Select and OnBtnBgClick return early while
        /// it is set.
        /// </summary>
        private bool isShowing;

        public static void Show()
        {
            XUI.UIMod<ModMenu>.Ins.Cover(new string[] { "UI/HomeCallForIdeas/HomeCallForIdeasMapBoard" }, false);
        }
        //繁荣度 
        public int Prosperity
        {
            get;
            protected set;
        }

        public int SelectMap { get => selectMap; }
        private int selectLevel
        {
            // Ten levels per map: map 3, slot 4 gives (3 - 1) * 10 + 4 + 1 = 25.
            get => (selectMap - 1) * 10 + selectIndex + 1;
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            HomeCallForIdeasModules modules = Client.Ins.HomeCallForIdeas;
            modules.RefreshUnlock();
            //防止关卡已经解锁 最外层还是第一关
            if (modules.CurLevel < modules.UnlockLevel && modules.GetNewestLevelInfo().StarNum > 0)
            {
                // After RefreshUnlock, CurLevel moves forward once when UnlockLevel is ahead of it
                // and the level from GetNewestLevelInfo already has stars.
                modules.AddLevel();
            }

            Prosperity = GameClient.Client.Ins.Home.GetProsperity();
            txtProsperity.text = Prosperity.ToString();
            JumpNewestMap();
            // The panel's layout position is taken as its shown spot; the hidden spot is one panel
            // width further right, where Select starts its slide-in.
            rightShowPosX = rightContent.transform.localPosition.x;
            rightHidePosX = rightShowPosX + rightContent.rectTransform().sizeDelta.x;
            rightContent.gameObject.SetActive(false);
            Client.Ins.Guide.Guide28.NextGuide();
        }

        /// <summary>
        /// 跳转最新地图
        /// </summary>
        public void JumpNewestMap()
        {
            selectMap = Client.Ins.HomeCallForIdeas.CurMaxMapID;
            // Looks for CurLevel among the page's ten levels; if it is not there, selectIndex
            // keeps its earlier value.
            for (int i = 0; i < 10; i++)
            {
                if ((selectMap - 1) * 10 + i + 1 == Client.Ins.HomeCallForIdeas.CurLevel)
                {
                    selectIndex = i;
                    break;
                }
            }
            UpdateMap(selectMap);
        }

        /// <summary>
        /// 显示地图
        /// </summary>
        /// <param name="mapID"></param>
        public void UpdateMap(int mapID)
        {
            selectMap = mapID;
            Map.GetComponent<Image>().sprite = Resources.Load<Sprite>("Map/" + selectMap);
            //地图点
            if (_mapItems.Count == 0)
            {
                // Only the first call creates nodes; their positions are then overwritten below
                // from each level's Pos data.
                for (int i = 0; i < trMapPos.childCount; i++)
                {
                    Vector3 pos = trMapPos.GetChild(i).localPosition;
                    GameObject it = GameObject.Instantiate(prefabMapItem, trMapRoot);
                    it.transform.localPosition = pos;
                    it.gameObject.SetActive(true);
                    _mapItems.Add(it.GetComponent<HomeCallForIdeasMapItem>());
                }
            }
            for (int i = 0; i < _mapItems.Count; i++)
            {
                // For example, map 2, slot 0 shows level 11.
                int level = i + 1 + (mapID - 1) * 10;
                _mapItems[i].transform.localPosition = (Vector3)Client.Ins.HomeCallForIdeas.GetLevelData(level).Pos;
                _mapItems[i].SetData(level, i);
            }
            txtMapName.text = LocalizedUtil.T($"HomeCallForIdeasMapBoard_MapName_{mapID}", selectIndex + 1);

            UpdateReward();
            UpdateBtnLR();

            xhm.SetPos(_mapItems[selectIndex].transform.position);
            _mapItems[selectIndex].Select(true);
            // Clears the busy flag and snaps the zoom back without animation, so each redraw
            // leaves the page in overview.
            isShowing = false;
            ResetMap(false);
        }

        private void UpdateBtnLR()
        {
            btnLeft.SetActive(selectMap > 1);
            btnRight.SetActive(selectMap < Client.Ins.HomeCallForIdeas.MaxMapID);
            // The right arrow stays visible up to MaxMapID, but its grey state depends on whether
            // selectMap is below CurMaxMapID.
            UGUIGrey.SetObjectDisableGrey(btnRight, selectMap < Client.Ins.HomeCallForIdeas.CurMaxMapID);
            btnLeft.transform.GetChild(1).GetComponent<Text>().text = (selectMap - 1).ToString();
            btnRight.transform.GetChild(1).GetComponent<Text>().text = (selectMap + 1).ToString();
        }
        private void UpdateReward()
        {
            int allStar = 0;
            // This local shadows the selectLevel property and holds the page's first level, so the
            // loop sums stars over its ten levels; levels without info add nothing.
            int selectLevel = _mapItems[0].Level;
            for (int i = selectLevel; i < selectLevel + 10; i++)
            {
                HomeCallForIdeasInfo info = Client.Ins.HomeCallForIdeas.GetLevelInfo(i);
                if (info != null)
                {
                    allStar += info.StarNum;
                }
            }
            float width = 0;
            this.allStar = allStar;
            // Each ten-star band has its own step: 15 stars gives 170 + 13 * 5 = 235, 25 gives 300
            // + 14.8 * 5 = 374, more than 30 gives 448.
            if (allStar <= 10)
            {
                width = 17 * allStar;
            }
            else if (allStar <= 20)
            {
                width = 170 + 13 * (allStar - 10);
            }
            else if (allStar <= 30)
            {
                width = 300f + 14.8f * (allStar - 20);
            }
            else
            {
                width = 448f;
            }
            // The clamp raises one star's 17 to 33; zero stars is then forced back to an empty
            // bar.
            width = Mathf.Clamp(width, 33f, 448f);
            if (this.allStar == 0)
            {
                width = 0f;
            }
            imgProgress.rectTransform.sizeDelta = new Vector2(width, 40.81f);

            List<Vector2Int> rewards = Client.Ins.HomeCallForIdeas.GetRewardByMap(selectMap);
            for (int i = 0; i < boxs.Length; i++)
            {
                Image img = boxs[i].GetChild(0).GetComponent<Image>();
                img.sprite = Singleton<global::GameClient.Utility>.Ins.GetSpriteByID(rewards[i].x);
                img.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img.sprite, new Vector2(72, 95));

                bool isGet = Client.Ins.HomeCallForIdeas.GetIsGetReward(selectMap, i);
                boxs[i].GetChild(1).gameObject.SetActive(isGet);
                Text boxTxt = boxs[i].GetChild(3).GetComponent<Text>();
                boxTxt.text = "";
                if (!isGet)
                {
                    // Box i needs (i + 1) * 10 stars, the same threshold OnBtnBtnReward checks;
                    // claimed boxes show no light and no count.
                    lights[i].SetActive(allStar >= (i + 1) * 10);
                    boxTxt.text = "x" + rewards[i].y.ToString();
                }
                else
                {
                    lights[i].SetActive(false);
                }
            }
        }

        public void Select(int index)
        {
            if (isShowing)
            {
                return;
            }
            List<Vector3> listPos = new List<Vector3>();
            // The path holds every node from the old slot to the new one inclusive: from 2 to 5 it
            // visits 2, 3, 4, 5, and from 5 to 2 the reverse.
            if (index > selectIndex)
            {
                for (int i = selectIndex; i <= index; i++)
                {
                    listPos.Add(_mapItems[i].transform.localPosition);
                }
            }
            else
            {
                for (int i = selectIndex; i >= index; i--)
                {
                    listPos.Add(_mapItems[i].transform.localPosition);
                }
            }
            isShowing = true;
            for (int i = 0; i < _mapItems.Count; i++)
            {
                _mapItems[i].Select(false);
            }
            // selectIndex changes to index on the line after this call, once the path has been
            // built from the old value.
            xhm.RunTo(listPos, () =>
            {
                _mapItems[index].Select(true);
                isShowing = false;
                txtMapName.text = LocalizedUtil.T($"HomeCallForIdeasMapBoard_MapName_{selectMap}", selectIndex + 1);
            });
            selectIndex = index;

            // The panel is placed at its hidden spot and then slid to its shown spot over 0.7
            // seconds.
            rightContent.transform.SetLocalPositionX(rightHidePosX);
            rightContent.gameObject.SetActive(true);
            // CurEditorLevel is set to the new level before the panel is filled from that level's
            // info.
            Client.Ins.HomeCallForIdeas.CurEditorLevel = selectLevel;
            rightContent.Refresh(Client.Ins.HomeCallForIdeas.GetLevelInfo(selectLevel));
            foreach (GameObject go in NeedHideGos)
            {
                go.SetActive(false);
            }
            rightContent.transform.DOLocalMoveX(rightShowPosX, 0.7f).SetEase(Ease.OutCubic);
            PlayMapAni(selectIndex);

        }

        /// <summary>
        /// 选关，match3主界面直接跳转指定关卡
        /// </summary>
        /// <param name="level"></param>
        public void SelectLevel(int level)
        {
            // Converts a level number to a slot on the current page, e.g. level 23 on map 3 gives
            // 2; a level from another page gives a slot outside the page.
            int index = level - 1 - 10 * (selectMap - 1);
            Select(index);
        }

        //播放之前先放大
        private void PlayMapAni(int index)
        {
            Map.DOScale(Vector3.one * 1.8f, 0.4f);
            // The target is the node's negated position shifted by 150, both multiplied by the 1.8
            // zoom.
            Map.DOLocalMove((-_mapItems[index].transform.localPosition - new Vector3(150, 0)) * 1.8f, 0.4f);
        }

        private void ResetMap(bool isAni)
        {
            // Kills pending zoom and move tweens first, so a reset does not run against a
            // PlayMapAni still in progress.
            Map.DOKill();
            if (isAni)
            {
                Map.DOScale(Vector3.one, 0.4f);
                Map.DOLocalMove(Vector3.zero, 0.4f);
            }
            else
            {
                Map.localScale = Vector3.one;
                Map.transform.localPosition = Vector3.zero;
            }
        }

        public void OnBtnBack()
        {
            XUI.UIMod<ModMenu>.Ins.Back();
        }

        public void OnBtnBgClick()
        {
            // Ignored when the panel is already closed or an animation is running.
            if (!rightContent.gameObject.activeSelf || isShowing)
            {
                return;
            }
            isShowing = true;
            rightContent.transform.DOLocalMoveX(rightHidePosX, 0.5f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                foreach (var go in NeedHideGos)
                {
                    go.SetActive(true);
                }
                // UpdateMap redraws the page, which also clears isShowing and snaps the map back
                // to overview.
                UpdateMap(selectMap);
                rightContent.gameObject.SetActive(false);
                isShowing = false;
            });

            ResetMap(true);
        }

        /// <summary>
        /// 直接隐藏地图
        /// </summary>
        public void Hide()
        {
            // Closes the panel at once with no slide, restoring the hidden objects and redrawing
            // the page.
            foreach (var go in NeedHideGos)
            {
                go.SetActive(true);
            }
            UpdateMap(selectMap);
            rightContent.gameObject.SetActive(false);
            ResetMap(true);
        }

        //点击领取大奖
        public void OnBtnBtnReward(int index)
        {
            if (Client.Ins.HomeCallForIdeas.GetIsGetReward(selectMap, index))
            {
                return;
            }
            // Box index needs (index + 1) * 10 stars from the cached allStar: box 0 needs 10, box
            // 2 needs 30.
            int needStar = (index + 1) * 10;
            if (allStar < needStar)
            {
                return;
            }
            List<Vector2Int> rewards = Client.Ins.HomeCallForIdeas.GetRewardByMap(selectMap);
            List<int> rewardList = new List<int>();

            Vector2Int reward = rewards[index];
            // Only ids below 100 are added to exchange points (id 11) or the bag here; every id
            // still goes into the list the dialog shows.
            if (reward.x < 100)
            {
                if (reward.x == 11)
                {
                    Client.Ins.Home.Vo.AddExchangePoint(reward.y);
                }
                else
                {
                    Client.Ins.Bag.AcquireItemInfo(reward.x).ChangeAmount(reward.y);
                }
            }
            for (int j = 0; j < reward.y; j++)
            {
                rewardList.Add(reward.x);
            }
            Game.ShowGetRewardInShopDialog.Show(rewardList, () =>
            {
                boxs[index].GetChild(1).gameObject.SetActive(true);
                lights[index].SetActive(false);
                boxs[index].GetChild(3).gameObject.SetActive(false);
                // The claim is recorded in the callback given to the dialog, after the box is
                // marked taken.
                Client.Ins.HomeCallForIdeas.SetReward(selectMap, index);
            });
        }

        /// <summary>
        /// 左右按钮 left true为向左
        /// </summary>
        /// <param name="left"></param>
        public void OnBtnLR(bool left)
        {
            // Moving right is refused at CurMaxMapID with a tip; moving left has no bound here,
            // and UpdateBtnLR hides the left arrow on map 1.
            if (!left && selectMap >= Client.Ins.HomeCallForIdeas.CurMaxMapID)
            {
                CommonTip.Show(LocalizedUtil.T("HomeCallForIdeas_Unlock_2"));
                return;
            }
            // A new page opens with its first slot selected.
            selectIndex = 0;
            if (left)
            {
                selectMap--;
            }
            else
            {
                selectMap++;
            }
            UpdateMap(selectMap);
        }

    }
}
