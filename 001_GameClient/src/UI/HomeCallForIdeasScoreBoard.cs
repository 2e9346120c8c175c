/*
 * Shows the score result for the level being edited in the call-for-ideas mode. Init compares the
 * room's total score with the level's Target to rate it from zero to three stars, grants each
 * reward tier newly reached and stores the best score and star count on the level info. ScoreAnim
 * plays the score breakdown, the win or fail banner and the stars in a set order, while ScoreEnd
 * jumps straight to the same final layout. Both read starNum, best and the reward list, so Init
 * has to run first. The button handlers leave the star-score camera mode and either reopen the
 * design board or load another scene and open a follow-up page.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using XUI;
using UnityEngine.UI;

namespace UI
{
    public class HomeCallForIdeasScoreBoard : CalculateScoreBoard
    {
        /// <summary>
        /// Has one Image child per star. Init greys children whose index is at or above starNum,
        /// and ScoreAnim reveals the children one at a time.
        /// </summary>
        public Transform trStar;
        public GameObject GoOver;
        public GameObject GoOtherOver;
        public GameObject GoOverPartial;
        public GameObject GoWin;
        public GameObject GoOtherWin1;
        public GameObject GoOtherWin2;
        public GameObject GoWinPartical;
        public GameObject goReward;
        public GameObject goFailJump;
        /// <summary>
        /// Filled in Init with every reward pair granted on this showing; its Data count decides
        /// whether goReward is shown.
        /// </summary>
        public OSA.SimpleScroller rewardScroller;
        public GameObject goGoOnGrey;
        public GameObject goOn;
        public Text txtNeedScore;
        /// <summary>
        /// Holds 0 to 3 and is set once in Init. It picks the win or fail visuals, the greyed
        /// screenshot and the fail jump button.
        /// </summary>
        private int starNum;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Cover(new string[1] { "UI/HomeCallForIdeas/HomeCallForIdeasScoreBoard" });
        }

        /// <summary>
        /// Enters the star-score camera mode and runs Init before the animation coroutine starts,
        /// so starNum, best and the reward list are ready first.
        /// </summary>
        public override void OnUIShow(params object[] args)
        {
            Singleton<CameraManager>.Ins.EnterStarScoreCalculate();
            // isStarDesign is true only when no HomeCallForIdeasManager instance exists.
            isStarDesign = Game.HomeCallForIdeasManager.Ins == null;
            Init();
            StartCoroutine(CalculateAnim());
        }

        private void Init()
        {
            HomeCallForIdeasModules homeCallForIdeas = Client.Ins.HomeCallForIdeas;
            Debug.LogError("当前编辑的房间" + homeCallForIdeas.CurEditorLevel);
            int num = 0;
            // Score earned in the room just designed; it is checked below against the level's
            // Target.
            int scoreTotal = HomeStarDesignManager.Ins.ScoreTotal;
            HomeCallForIdeasInfo curEditorLevelInfo = homeCallForIdeas.GetCurEditorLevelInfo();
            HomeCallForIdeasData data = curEditorLevelInfo.data;
            txtNeedScore.text = "/" + data.Target;
            // Float thresholds at 100%, 110% and 130% of Target. With Target 100: 99 gives 0
            // stars, 105 gives 1 (below 110), 120 gives 2 (below 130), and 130 or more gives 3.
            if (scoreTotal < data.Target)
            {
                num = 0;
            }
            else if (scoreTotal < data.Target * 1.1f)
            {
                num = 1;
            }
            else if (scoreTotal < data.Target * 1.3f)
            {
                num = 2;
            }
            else
            {
                num = 3;
            }
            starNum = num;
            for (int i = 0; i < trStar.childCount; i++)
            {
                trStar.GetChild(i).GetComponent<Image>().SetGreyMaterail(i >= num);
            }
            // Hidden until ScoreAnim reaches the star step, or until ScoreEnd shows it.
            trStar.gameObject.SetActive(false);
            // Go On is enabled only when the next level index is still below UnlockLevel and this
            // attempt earned at least one star.
            SetGoOnButton(homeCallForIdeas.CurEditorLevel + 1 < homeCallForIdeas.UnlockLevel && num > 0);
            List<Vector2Int> list = new List<Vector2Int>();
            // A new best is saved at once. The best flag makes ScoreAnim pop the best badge.
            if (curEditorLevelInfo.TotalScore < scoreTotal)
            {
                best = true;
                curEditorLevelInfo.TotalScore = scoreTotal;
            }
            // Only tiers above the stars already recorded are paid. Example: stored StarNum 1 and
            // num 3 grant Reward[1] and Reward[2], and a repeat run at 3 stars grants nothing.
            // data.Reward must have at least num entries.
            if (num > curEditorLevelInfo.StarNum)
            {
                for (int j = curEditorLevelInfo.StarNum; j < num; j++)
                {
                    Vector2Int[] array = data.Reward[j];
                    foreach (Vector2Int vector2Int in array)
                    {
                        // Each pair is id x and amount y. Ids above 1100000 call Home.AddOneTrim y
                        // times, ids above 100000 add y bubble items, id 11 adds y exchange
                        // points, and any other id changes the bag amount by y.
                        if (vector2Int.x > 1100000)
                        {
                            for (int k = 0; k < vector2Int.y; k++)
                            {
                                Client.Ins.Home.AddOneTrim(vector2Int.x);
                            }
                        }
                        else if (vector2Int.x > 100000)
                        {
                            for (int l = 0; l < vector2Int.y; l++)
                            {
                                Client.Ins.MergeForest.AddBubbleItem(vector2Int.x);
                            }
                        }
                        else if (vector2Int.x == 11)
                        {
                            Client.Ins.Home.Vo.AddExchangePoint(vector2Int.y);
                        }
                        else
                        {
                            Client.Ins.Bag.AcquireItemInfo(vector2Int.x).ChangeAmount(vector2Int.y);
                        }
                        list.Add(vector2Int);
                    }
                }
                curEditorLevelInfo.StarNum = num;
                // StarNum and ReceiveCount both become the new star count, so a later run pays
                // only from there up.
                curEditorLevelInfo.ReceiveCount = num;
                // AddLevel is called only when the edited level is the current level, so improving
                // an older level does not advance progress.
                if (curEditorLevelInfo.Level == homeCallForIdeas.CurLevel)
                {
                    homeCallForIdeas.AddLevel();
                }
            }
            // Resets the win, fail and reward visuals so that ScoreAnim or ScoreEnd turns on only
            // the ones that fit starNum.
            GoOtherWin1.SetActive(false);
            GoOtherWin2.SetActive(false);
            GoWinPartical.SetActive(false);
            GoOtherOver.SetActive(false);
            GoOverPartial.SetActive(false);
            goReward.SetActive(false);
            goFailJump.SetActive(false);
            rewardScroller.SetDatas(list);
        }

        /// <summary>
        /// Exactly one of the grey and the active Go On objects is shown.
        /// </summary>
        private void SetGoOnButton(bool canGoOn)
        {
            goGoOnGrey.SetActive(!canGoOn);
            goOn.SetActive(canGoOn);
        }

        /// <summary>
        /// Plays the result in sequence and waits on each step. First a screenshot flash, then each
        /// of the four score categories flying to its total, an optional best badge, the win or
        /// fail banner and the stars one by one. The buttons, reward panel and fail jump appear
        /// last.
        /// </summary>
        protected override IEnumerator ScoreAnim()
        {
            jumpIndex++;
            GoJump.SetActive(true);
            ContentCalculate.SetActive(false);
            FinalScore_Base.TxtScore.text = "0";
            FinalScore_Style.TxtScore.text = "0";
            FinalScore_Special.TxtScore.text = "0";
            FinalScore_Prosperity.TxtScore.text = "0";
            // A negative prosperity score is shown greyed.
            if (Game.HomeStarDesignManager.Ins.ScoreProsperity < 0)
            {
                FinalScore_Prosperity.TxtScore.SetGreyMaterail(true);
            }
            TxtTotalScore.text = "0";
            curTotalScore = 0;
            ObjBest.SetActive(false);
            ObjBtns.SetActive(false);
            ScreenShot16_9();
            ShotMask.gameObject.SetActive(true);
            // The mask starts at 0.8 alpha and fades to 1 in 0.12 s. It then shows the score
            // content and fades out over 0.48 s, so the 1 s wait outlasts both fades.
            ShotMask.color = new Color(1f, 1f, 1f, 0.8f);
            ShotMask.DOFade(1f, 0.12f).OnComplete(delegate
            {
                ContentScore.SetActive(true);
                ShotMask.DOFade(0f, 0.48f);
            });
            yield return new WaitForSeconds(1f);
            ShotMask.gameObject.SetActive(false);
            LeftBase_ImgText.SetActive(false);
            // Each category's label is hidden before its icon flies to the final slot. The yield
            // makes the four run one after another, not at once.
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftBase, FinalScore_Base, Game.HomeStarDesignManager.Ins.ScoreBase));
            LeftStyle_ImgText.SetActive(false);
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftStyle, FinalScore_Style, Game.HomeStarDesignManager.Ins.ScoreStyle));
            LeftSpecial_ImgText.SetActive(false);
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftSpecial, FinalScore_Special, Game.HomeStarDesignManager.Ins.ScoreSpecial));
            LeftProsperity_ImgText.SetActive(false);
            yield return StartCoroutine(ScoreIconFlyToFinal(LeftProsperity, FinalScore_Prosperity, Game.HomeStarDesignManager.Ins.ScoreProsperity));
            if (best)
            {
                if (best)
                {
                    ObjBest.SetActive(true);
                    ObjBest.transform.localScale = Vector3.zero;
                    // Scales from zero to 1.1 in 0.4 s, then settles to 1 in 0.1 s. The 0.5 s wait
                    // below matches that total.
                    ObjBest.transform.DOScale(Vector3.one * 1.1f, 0.4f).OnComplete(delegate
                    {
                        ObjBest.transform.DOScale(Vector3.one, 0.1f);
                    });
                }
                yield return new WaitForSeconds(0.5f);
            }
            // Zero stars picks the fail banner, otherwise the win banner. Either one drops in from
            // triple size to 0.8.
            Transform transform = ((starNum <= 0) ? GoOver.transform : GoWin.transform);
            transform.gameObject.SetActive(true);
            transform.localScale = Vector3.one * 3f;
            transform.DOScale(Vector3.one * 0.8f, 0.5f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.5f);
            // The screenshot is greyed only when no star was earned.
            RawImgScreenShot.SetGreyMaterail(starNum == 0);
            if (starNum > 0)
            {
                GoOtherWin1.SetActive(true);
                Image comp = GoOtherWin1.GetComponent<Image>();
                comp.color = new Color(1f, 1f, 1f, 0f);
                comp.DOFade(1f, 0.5f);
                GoOtherWin1.transform.localScale = Vector3.zero;
                GoOtherWin1.transform.DOScale(Vector3.one, 0.5f);
                yield return new WaitForSeconds(0.5f);
                GoOtherWin2.SetActive(true);
                Transform child = GoOtherWin2.transform.GetChild(0);
                Transform child2 = GoOtherWin2.transform.GetChild(1);
                child.localScale = (child2.localScale = Vector3.zero);
                child.DOScale(Vector3.one, 0.5f);
                child2.DOScale(Vector3.one, 0.5f);
                yield return new WaitForSeconds(0.5f);
                GoWinPartical.SetActive(true);
            }
            else
            {
                GoOtherOver.SetActive(true);
                GoOtherOver.transform.localScale = Vector3.zero;
                GoOtherOver.transform.DOScale(Vector3.one, 0.4f);
                yield return new WaitForSeconds(0.4f);
                GoOverPartial.SetActive(true);
            }
            // All stars are hidden, then each is shown shrinking from triple size, 0.25 s apart.
            // Stars greyed in Init still appear, only in grey.
            trStar.gameObject.SetActive(true);
            for (int i = 0; i < trStar.childCount; i++)
            {
                trStar.GetChild(i).gameObject.SetActive(false);
            }
            for (int j = 0; j < trStar.childCount; j++)
            {
                Transform child3 = trStar.GetChild(j);
                child3.gameObject.SetActive(true);
                child3.localScale = Vector3.one * 3f;
                child3.DOScale(1f, 0.25f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.25f);
            }
            GoJump.SetActive(false);
            ObjBtns.SetActive(true);
            // The reward panel appears only when Init granted something. The fail jump appears
            // only at zero stars.
            goReward.SetActive(rewardScroller.Data.Count > 0);
            goFailJump.SetActive(starNum == 0);
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.SettlementOver);
        }

        /// <summary>
        /// Sets the same final state that ScoreAnim ends in, with no tweens: banner objects for
        /// starNum, every star at normal scale, the reward panel, the fail jump and the grey
        /// screenshot.
        /// </summary>
        protected override void ScoreEnd()
        {
            base.ScoreEnd();
            if (starNum > 0)
            {
                GoWin.SetActive(true);
                GoOtherWin1.SetActive(true);
                GoOtherWin2.SetActive(true);
                GoWinPartical.SetActive(true);
            }
            else
            {
                GoOver.SetActive(true);
                GoOtherOver.SetActive(true);
                GoOverPartial.SetActive(true);
            }
            trStar.gameObject.SetActive(true);
            for (int i = 0; i < trStar.childCount; i++)
            {
                trStar.GetChild(i).gameObject.SetActive(true);
                trStar.GetChild(i).localScale = Vector3.one;
            }
            goReward.SetActive(rewardScroller.Data.Count > 0);
            goFailJump.SetActive(starNum == 0);
            RawImgScreenShot.SetGreyMaterail(starNum == 0);
        }

        /// <summary>
        /// Goes ahead only if IsCanDesiRoom reports true. Otherwise the board stays open and
        /// nothing is reset.
        /// </summary>
        public override void OnBtnRestartClick()
        {
            Client.Ins.HomeDesign.IsCanDesiRoom(delegate (bool isCan)
            {
                if (!isCan)
                {
                    return;
                }
                Singleton<CameraManager>.Ins.ExitStarScoreCalculate();
                UIMod<ModMenu>.Ins.Back(true);
                Game.HomeStarDesignManager.Ins.ResetRoom();
                HomeCallForIdeasBoard.Show();
            });
        }

        /// <summary>
        /// Adds one to CurEditorLevel before leaving. It then exits the camera mode, pops this
        /// board, resets the room and reopens the design board.
        /// </summary>
        public override void OnBtnBackClick()
        {
            Client.Ins.HomeCallForIdeas.CurEditorLevel++;
            Singleton<CameraManager>.Ins.ExitStarScoreCalculate();
            UIMod<ModMenu>.Ins.Back(true);
            Game.HomeStarDesignManager.Ins.ResetRoom();
            HomeCallForIdeasBoard.Show();
        }

        /// <summary>
        /// Clears the menu stack and loads HomeScene. If loading succeeds and a HomeMainBoard
        /// exists, it queues a guide step on that board's prosperity icon.
        /// </summary>
        public void OnBtnJumpFanRongDu()
        {
            UIMod<ModMenu>.Ins.BackTo(null);
            LoadingDialog.OnShow();
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, delegate (bool isSuccess)
            {
                if (isSuccess && (bool)SingleUiBehaviour<HomeMainBoard>.Ins)
                {
                    Client.Ins.DialogQueue.Enqueue(delegate
                    {
                        GameObject goProsperityIcon = SingleUiBehaviour<HomeMainBoard>.Ins.goProsperityIcon;
                        // The highlight rectangle uses the icon's on-screen position and its
                        // sizeDelta, and the arrow is placed at that icon.
                        Vector3 uGUIPos = Client.Ins.Guide.Guide28.GetUGUIPos(goProsperityIcon);
                        Vector2 sizeDelta = goProsperityIcon.transform.rectTransform().sizeDelta;
                        BlackRectTipMask.Show(uGUIPos, sizeDelta.x, sizeDelta.y, canClick: true);
                        GuideTalkTip.Show(35);
                        Singleton<TipsManager>.Ins.InitArrowUI(goProsperityIcon.transform, 1, 0, fromWord: false, 0, -270);
                        // A click closes the guide page and frees the dialog queue slot before it
                        // opens HomeShopDialog.
                        SingleUiBehaviour<BlackRectTipMask>.Ins.SetClickCallback(delegate
                        {
                            Client.Ins.Guide.Guide28.CloseOtherPage();
                            Client.Ins.DialogQueue.TryDequeue();
                            HomeShopDialog.Show();
                        });
                    }, DialogType.Guide, "跳转到庄园主界面繁荣度");
                }
            });
        }

        /// <summary>
        /// Clears the menu stack and loads TileScene. If a MainDialog exists afterward, it opens
        /// the main shop and calls JumpBox, which closes the guide page when done.
        /// </summary>
        public void OnBtnJumpBox()
        {
            UIMod<ModMenu>.Ins.BackTo(null);
            LoadingDialog.OnShow();
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("TileScene", LoadingScene.TileScene, delegate (bool isSuccess)
            {
                if (isSuccess && (bool)SingleUiBehaviour<MainDialog>.Ins)
                {
                    ShopDialog.Show(ShopNameType.MainShop, false, delegate
                    {
                        SingleUiBehaviour<ShopDialog>.Ins.JumpBox(delegate
                        {
							Client.Ins.Guide.Guide28.CloseOtherPage();
                        });
                    }, false);
                }
            });
        }

        /// <summary>
        /// Clears the menu stack and loads HomeScene, then opens the map board if HomeMainBoard
        /// exists.
        /// </summary>
        public void OnBtnBackHomeClick()
        {
            UIMod<ModMenu>.Ins.BackTo(null);
            LoadingDialog.OnShow();
            SingleUiBehaviour<LoadingDialog>.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, delegate (bool isSuccess)
            {
                if (isSuccess && (bool)SingleUiBehaviour<HomeMainBoard>.Ins)
                {
                    HomeCallForIdeasMapBoard.Show();
                }
            });
        }
    }
}
