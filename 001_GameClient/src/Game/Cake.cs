/*
 * Shows the home cake in one of three fill states plus a reward marker, and counts down two timers
 * every frame: the cake recovery time kept by Client.Ins.Home and the reward-clear time in
 * Home.Vo. Init must run first; it binds the EatCakeBubble and decides visibility from the terrace
 * position unlock and whose home is shown. Clicks and Init refresh cake info through
 * Client.Ins.Home and redraw in its callback. Opening the bubble registers HideTips on
 * HomeModel.EventHideTips, and HideTips removes itself when it hides the bubble.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using XUI;
using GameClient;
using UI;

namespace Game
{
    public class Cake : MonoBehaviour
    {
        public EatCakeBubble eatCakeBubble;

        public GameObject obj_CakeEmpty;
        public GameObject obj_CakeMiddle;
        public GameObject obj_CakeFull;

        /// <summary>
        /// Cached by RefreshCakeNum and compared by Update every frame. Until the first refresh
        /// both are zero, so no recovery countdown runs.
        /// </summary>
        private int curCakeNum;
        private int maxCakeNum;

        //接受蛋糕奖励
        public GameObject obj_CakeReward;
        public GameObject obj_RewardTime;
        public TextMeshPro txt_RewardClearTime;

        private void Update()
        {
            if (HomeManager.HasInit)
            {
                //计算蛋糕恢复时间
                if (curCakeNum < maxCakeNum)
                {
                    // ReduceRecoverTime returns true when the countdown reaches its end.
                    // RefreshCakeNum then re-reads the counts, and once the cake is full, later
                    // frames skip this branch.
                    if (Client.Ins.Home.ReduceRecoverTime(Time.deltaTime))  //到点了
                    {
                        RefreshCakeNum();
                    }

                    // Runs every frame while the cake is below max, so the bubble text follows the
                    // shrinking timer.
                    eatCakeBubble.RefreshRecoveryTime();
                }

                //计算蛋糕领取奖励时间
                if (obj_CakeReward.activeSelf && !Client.Ins.Home.IsFakeReward)
                {

                    // Fake rewards are excluded by the condition above, so their marker stays up
                    // with no countdown.
                    Client.Ins.Home.Vo.rewardClearTime -= Time.deltaTime;

                    // Once the time drops below zero the reward expires: the marker hides and the
                    // pending list is emptied, so a later RefreshCakeReward keeps it hidden.
                    if (Client.Ins.Home.Vo.rewardClearTime < 0)  //到点了
                    {
                        obj_CakeReward.SetActive(false);
                        Client.Ins.Home.Vo.eatCakeRewardInfoList.Clear();
                    }
                    else
                    {
                        RefreshRewardLeftTime();
                    }
                }
            }
        }

        /// <summary>
        /// Binds and hides the bubble first. With openBubble the bubble also pops open: at a
        /// friend's home at once, at your own home only after fresh cake info arrives, followed by
        /// a redraw of counts, timer and reward.
        /// </summary>
        public void Init(bool openBubble = false)
        {
            eatCakeBubble.Init(this);

            // The cake exists only once the terrace decoration position is unlocked. Otherwise the
            // whole object is hidden and nothing else is set up.
            if (Client.Ins.Home.GetDecoratePosInfo(HomeModel.TerracePosID).IsUnlock)
            {
                this.gameObject.SetActive(true);
                RefreshCakeNum();
                eatCakeBubble.RefreshRecoveryTime();



                // At someone else's home the eat button shows only for friends and the reward
                // marker never shows. At your own home the button is hidden and the marker follows
                // the pending reward list.
                if (Client.Ins.Home.Vo.isNoMyHome)
                {
                    eatCakeBubble.obj_EatButton.SetActive(Client.Ins.Home.Vo.isMyFriend);
                    obj_CakeReward.SetActive(false);
                }
                else
                {
                    eatCakeBubble.obj_EatButton.SetActive(false);
                    RefreshCakeReward();
                }


                if (openBubble)
                {
                    if (Client.Ins.Home.Vo.isNoMyHome)
                    {
                        if (Client.Ins.Home.Vo.isMyFriend)
                        {
                            eatCakeBubble.ShowBubble(null);
                        }
                        // Registered whether or not a bubble opened, so the next hide-tips event
                        // also unregisters it.
                        HomeModel.EventHideTips.Register(HideTips);
                    }
                    else
                    {
                        Client.Ins.Home.RefreshCakeInfo(() =>
                        {
                            eatCakeBubble.ShowBubble(null);
                            HomeModel.EventHideTips.Register(HideTips);
                            RefreshCakeNum();
                            eatCakeBubble.RefreshRecoveryTime();
                            RefreshCakeReward();
                        });
                    }
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Picks one of three sprites: 0 is empty, 1 up to max-1 is middle, and max or more is
        /// full. For example, 3 of 5 shows middle with the recovery timer visible; 5 of 5 shows
        /// full and hides the timer.
        /// </summary>
        public void RefreshCakeNum()
        {
            curCakeNum = Client.Ins.Home.GetCurCakeNum();
            maxCakeNum = Client.Ins.Home.GetMaxCakeNum();
            eatCakeBubble.SetCakeNume(curCakeNum, maxCakeNum);

            if (curCakeNum == 0)
            {
                obj_CakeEmpty.SetActive(true);
                obj_CakeMiddle.SetActive(false);
                obj_CakeFull.SetActive(false);
            }
            else if (curCakeNum < maxCakeNum)
            {
                obj_CakeEmpty.SetActive(false);
                obj_CakeMiddle.SetActive(true);
                obj_CakeFull.SetActive(false);
            }
            else
            {
                obj_CakeEmpty.SetActive(false);
                obj_CakeMiddle.SetActive(false);
                obj_CakeFull.SetActive(true);
            }
            eatCakeBubble.obj_RecoveryTime.SetActive(curCakeNum < maxCakeNum);
        }

        /// <summary>
        /// Clicks at a stranger's home are ignored. Otherwise the bubble opens right away with the
        /// current data and is redrawn when fresh cake info comes back. The reward marker is
        /// refreshed only at your own home.
        /// </summary>
        public void OnBtnCakeClick()
        {
            Debug.Log("蛋糕");

            if (Client.Ins.Home.Vo.isNoMyHome && !Client.Ins.Home.Vo.isMyFriend)
            {
                return;
            }

            HideAllGuideDialogs();

            // The callback runs after the open animation ends and may advance the cake guide at
            // its small step 12.
            eatCakeBubble.ShowBubble(() =>
            {
                //好友家蛋糕气泡剧情引导
                NextGuiding();
            });

            HomeModel.EventHideTips.Register(HideTips);

            Client.Ins.Home.RefreshCakeInfo(() =>
            {
                RefreshCakeNum();
                eatCakeBubble.RefreshRecoveryTime();
                if (!Client.Ins.Home.Vo.isNoMyHome)
                {
                    RefreshCakeReward();
                }
            });
        }

        /// <summary>
        /// Handler for HomeModel.EventHideTips. While cake guide step 20 is at small step 13, the
        /// bubble stays open and the handler stays registered, so the eat step can run. In all
        /// other cases it hides the bubble and removes itself.
        /// </summary>
        private void HideTips(ClientEvent clientEvent, object[] args)
        {
            //蛋糕引导时，不隐藏
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
            {
                int smallStep = Client.Ins.Guide.NowGuidingSmallStep(20);
                if (smallStep == 13) return;
            }

            eatCakeBubble.HideBubble();
            HomeModel.EventHideTips.Remove(HideTips);
        }

        /// <summary>
        /// The marker is shown while any reward is pending. A fake reward shows no timer, which
        /// matches Update, where it is not counted down.
        /// </summary>
        public void RefreshCakeReward()
        {
            if (Client.Ins.Home.Vo.eatCakeRewardInfoList.Count > 0)
            {
                obj_CakeReward.SetActive(true);

                if (Client.Ins.Home.IsFakeReward)
                {
                    obj_RewardTime.SetActive(false);
                }
                else
                {
                    obj_RewardTime.SetActive(true);
                    RefreshRewardLeftTime();
                }
            }
            else
            {
                obj_CakeReward.SetActive(false);
            }
        }

        public void RefreshRewardLeftTime()
        {
            txt_RewardClearTime.text = SUtility.Kit_NumToTimeFull(Client.Ins.Home.Vo.rewardClearTime);
        }

        /// <summary>
        /// A fake reward is consumed locally: the flag is cleared and the dialog opens with no
        /// claim call. A real one refreshes cake info first, then claims, and only in the claim
        /// callback hides the marker and opens the dialog.
        /// </summary>
        public void OnBtnRewardClick()
        {
            if (Client.Ins.Home.IsFakeReward)
            {
                Client.Ins.Home.IsFakeReward = false;
                obj_CakeReward.SetActive(false);

                HideAllGuideDialogs();

                HomeCakeRewardDialog.Show();
            }
            else
            {
                Client.Ins.Home.RefreshCakeInfo(() =>
                {
                    Client.Ins.Home.GetCakeReward(() =>
                    {
                        obj_CakeReward.SetActive(false);

                        HomeCakeRewardDialog.Show();
                    });
                });
            }
        }

        /// <summary>
        /// Acts only during a guide. It closes the black mask and despawns tip popups if those
        /// singletons exist, so they don't cover the bubble or dialog.
        /// </summary>
        private void HideAllGuideDialogs()
        {
            if (Client.Ins.Guide.IsGuiding)
            {
                //隐藏黑色遮罩
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }

                //隐藏所有tips提示
                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }


            }

        }

        /// <summary>
        /// At cake guide step 20, small step 12, moves Guide21 one step on and rechecks it. Other
        /// steps leave the guide unchanged.
        /// </summary>
        private void NextGuiding()
        {
            //蛋糕引导
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
            {
                int smallStep = Client.Ins.Guide.NowGuidingSmallStep(20);
                if (smallStep == 12)
                {
                    Client.Ins.Guide.Guide21.UpStep(1);
                    Client.Ins.Guide.Guide21.CheckGuide();
                }
            }

        }

    }

}
