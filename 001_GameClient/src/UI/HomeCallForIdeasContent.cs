using DG.Tweening;
using FX;
using GameClient;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI {
    public class HomeCallForIdeasContent : MonoBehaviour
    {
        public GameObject styleDemand;
        public Sprite[] styleStar;
        public GameObject decorateContent;
        public GameObject decorateItemPre;
        public GameObject goBtnJump;
        public GameObject goBtnStart;
        public Text[] txtProsperity;
        private HomeCallForIdeasInfo curInfo;

        [Header("星星宝箱")]
        public Image imgProcess;
        public Transform[] boxs;
        private bool isNeedTipContinue;

        //宝箱预览
        //预览gameObj挂载在kuang上，自动处理遮罩问题
        GameObject ItemSpriteMap;
        int ShowTimes = 2;
        Tweener Twe = null;

        public void OnBtnTips() {
            HomeCallForIdeasPlayingMethodDIalog.Show();
        }

        public void Refresh(HomeCallForIdeasInfo info)
        {
            curInfo = info;
            if (info == null)
            {
                return;
            }
            HomeCallForIdeasData data = info.data;
            List<int> stylePreference = data.StylePreference;
            for (int i = 0; i < 6; i++)
            {
                Transform st = styleDemand.transform.GetChild(i);
                for (int j = 0; j < 3; j++)
                {
                    st.GetChild(j).GetComponent<Image>().sprite = styleStar[2];
                }
            }
            for (int i = 0; i < stylePreference.Count; i++)
            {
                Transform st = styleDemand.transform.GetChild(i);
                if (stylePreference[i] != 0)
                {
                    for (int j = 0; j < Mathf.Abs(stylePreference[i]); j++)
                    {
                        st.GetChild(j).GetComponent<Image>().sprite = styleStar[stylePreference[i] > 0 ? 0 : 1];
                    }
                }
            }

            List<int> targetItems = data.TargetItems;
            List<int> targetPreference = data.TargetPreference;
            decorateContent.transform.DestroyAllChildren();
            for (int i = 0; i < targetItems.Count; i++)
            {
                GameObject it = GameObject.Instantiate(decorateItemPre, decorateContent.transform);
                it.transform.GetComponent<DecorateItems>().BindData(targetItems[i], targetPreference[i]);
            }

            int prosperity = Client.Ins.Home.GetProsperity();
            int suggestProsperity = info.data.SuggestProsperity;
            isNeedTipContinue = prosperity < suggestProsperity;
            //繁荣度类别
            int prosIndex = 0;
            if (prosperity <= suggestProsperity * 0.3f)
            {
                prosIndex = 0;
            }
            else if (prosperity <= suggestProsperity * 0.7f)
            {
                prosIndex = 1;
            }
            else if (prosperity <= suggestProsperity)
            {
                prosIndex = 2;
            }
            else
            {
                prosIndex = 3;
            }

            goBtnJump.SetActive(prosperity >= suggestProsperity * 1.3f && info.StarNum == 0 && Client.Ins.HomeCallForIdeas.CurLevel == info.Level);
            goBtnStart.transform.SetLocalPositionX(goBtnJump.activeSelf ? 153.2f : 0);
            for (int i = 0; i < txtProsperity.Length; i++)
            {
                txtProsperity[i].gameObject.SetActive(prosIndex ==i);
            }
            txtProsperity[prosIndex].text = suggestProsperity.ToString();

            //星星奖励
            float[] processWidth = new float[] { 0, 183, 356, 525f };
            imgProcess.rectTransform.sizeDelta = new Vector2(processWidth[info.StarNum], 48.81f);
            for (int i = 0; i < boxs.Length; i++)
            {
                bool isGet = i < info.StarNum;
                UGUIGrey.SetGreyMaterail(boxs[i].GetComponent<Image>(), !isGet, null);
                boxs[i].GetChild(0).gameObject.SetActive(!isGet);
                boxs[i].GetChild(1).gameObject.SetActive(isGet);
            }
        }

        public void OnBtnStart()
        {
            if (isNeedTipContinue)
            {
                HomeCallForIdeasJumpDialog.Show(LocalizedUtil.T("HomeCallForIdeasJumpDialog_TxtContinueTitle"), LocalizedUtil.T("HomeCallForIdeasJumpDialog_TxtContinue"), (bool isSure)=> {
                    if (isSure)
                    {
                        UIMod<ModMenu>.Ins.BackTo(null, true);
                        LoadingDialog.OnShow();
                        LoadingDialog.Ins.StartLoad("HomeCallForIdeasScene", LoadingScene.HomeCallForIdeasScene, (isSuccess) => { });
                    }
                });
            }
            else
            {
                UIMod<ModMenu>.Ins.BackTo(null, true);
                LoadingDialog.OnShow();
                LoadingDialog.Ins.StartLoad("HomeCallForIdeasScene", LoadingScene.HomeCallForIdeasScene, (isSuccess) => { });
            }

        }

        /// <summary>
        /// 点击跳关
        /// </summary>
        public void OnBtnJumpClick() {
            HomeCallForIdeasJumpDialog.Show(LocalizedUtil.T("HomeCallForIdeasJumpDialog_TxtJump"), LocalizedUtil.T("HomeCallForIdeasJumpDialog_TxtExplain", curInfo.Level), (bool isSure) => {
                if (isSure)
                {
                    //跳关
                    int prosperity = Client.Ins.Home.GetProsperity();
                    int jumpLevel = Client.Ins.HomeCallForIdeas.CurLevel;
                    //记录获得物品
                    List<int> rewardList = new List<int>();
                    HomeCallForIdeasInfo jumpLevelInfo = Client.Ins.HomeCallForIdeas.GetLevelInfo(jumpLevel);
                    while (jumpLevelInfo != null && prosperity >= jumpLevelInfo.data.SuggestProsperity * 1.3f && jumpLevelInfo.StarNum == 0 ) 
                    {
                        //计算奖励
                        jumpLevelInfo.StarNum = 3;
                        jumpLevelInfo.ReceiveCount = 3;
                        foreach (List<Vector2Int> item in jumpLevelInfo.data.Reward)
                        {
                            foreach (Vector2Int item2 in item)
                            {
                                if (item2.x > 1100000)//房子
                                {
                                    for (int i = 0; i < item2.y; i++)
                                    {
                                        Client.Ins.Home.AddOneTrim(item2.x);
                                    }
                                }
                                else if (item2.x <= 100000)
                                {
                                    if (item2.x == 11)//积分
                                    {
                                        Client.Ins.Home.Vo.AddExchangePoint(item2.y);
                                    }
                                    else//其他道具
                                    {
                                        Client.Ins.Bag.AcquireItemInfo(item2.x).ChangeAmount(item2.y);
                                    }
                                }
                                for (int i = 0; i < item2.y; i++)
                                {
                                    rewardList.Add(item2.x);
                                }
                            }
                        }
                        int oldLevel = Client.Ins.HomeCallForIdeas.CurLevel;
                        Client.Ins.HomeCallForIdeas.AddLevel();
                        if (Client.Ins.HomeCallForIdeas.CurLevel <= oldLevel)
                        {
                            break;
                        }
                        jumpLevelInfo = Client.Ins.HomeCallForIdeas.GetLevelInfo(Client.Ins.HomeCallForIdeas.CurLevel);
                    }
                    SingleUiBehaviour<HomeCallForIdeasMapBoard>.Ins.JumpNewestMap();
                    Game.ShowGetRewardInShopDialog.Show(rewardList);
                    SingleUiBehaviour<HomeCallForIdeasMapBoard>.Ins.Hide();
                }
            });
        }

        //点击宝箱
        public void OnBoxClick(int index)
        {
            if (index < curInfo.StarNum)
            {
                return;
            }
            List<Vector2Int> rewards = curInfo.data.Reward[index];

            List<int> listItemID = new List<int>();
            List<int> listItemNum = new List<int>();
            foreach (Vector2Int item in rewards)
            {
                listItemID.Add(item.x);
                listItemNum.Add(item.y);
            }
#if UNITY_EDITOR
            Debug.Log(">>>>点击了宝箱预览：" + index);
#endif
            this.HideRewardBoxMap(() =>
            {
                //开始动画
                ItemSpriteMap = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/HomeStarBoxRewardPreView", boxs[index].GetChild(0));
                this.ItemSpriteMap.transform.localPosition = new Vector3(-20, 50, 0);
                Twe = ItemSpriteMap.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.3f).OnComplete(delegate ()
                {
                    ItemSpriteMap.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
                });
                ItemSpriteMap.GetComponent<Game.ItemSpriteMapTips>().BindData_BoxPreView(listItemID, listItemNum, ShowTimes, delegate ()
                {
                    HideRewardBoxMap();

                });

            });


        }
        /// <summary>
        /// 饰品预览动画
        /// </summary>
        /// <param name="cb"></param>
        private void HideRewardBoxMap(System.Action cb = null)
        {
            if (this.ItemSpriteMap != null)
            {
                Twe?.Kill();
                ItemSpriteMap.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).OnComplete(delegate ()
                {
                    GameObject.Destroy(ItemSpriteMap);
                    ItemSpriteMap = null;
                    cb?.Invoke();
                });
            }
            else
            {
                cb?.Invoke();
            }
        }

        void OnDisable()
        {
            if (this.ItemSpriteMap != null)
            {
                Twe?.Kill();
                GameObject.Destroy(ItemSpriteMap);
                ItemSpriteMap = null;
            }
        }

    }
}
