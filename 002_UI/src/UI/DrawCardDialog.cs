/*
 * Runs the card-draw dialog. When shown, it works out the current free-refresh window and picks
 * six wish trims. A single or ten draw is paid with tickets or diamonds and rolls each card as
 * rare or ordinary, using pity counters kept on Client.Ins.Activity. The rewards go into the home
 * at once, and then a box animation plays. Opening the box deals the cards, every card must be
 * flipped, and Continue closes the dialog and reopens it fresh. The reward list is filled by
 * InitReward and then read by OnOpenBox and OnBtnContinueClick, so the call order is draw, then
 * PlayAni, then OnOpenBox, then OnBtnContinueClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using XUI;
using DG.Tweening;

namespace UI
{
    public class DrawCardDialog : SingleUiBehaviour<DrawCardDialog>
    {
        public Text txtTen;
        public Text txtOne;
        public GameObject goMask;
        public GameObject arrow;
        [SerializeField]
        private Image imgMask;
        [SerializeField]
        private Transform trContent;
        [SerializeField]
        private Transform trAni;
        [SerializeField]
        private GameObject goReward;
        [SerializeField]
        private GameObject prefabDrawCard;
        [SerializeField]
        private Transform trBtnIllustrate;
        [SerializeField]
        private Text txtTime;
        [SerializeField]
        private Text txtTipDraw;
        [SerializeField]
        private GameObject goAdd;
        [SerializeField]
        private Image imgSelect;
        [SerializeField]
        private Transform trBtnFree;
        [SerializeField]
        private Transform trBtnSingle;
        [SerializeField]
        private Transform trSingleRoot;
        [SerializeField]
        private Transform trTenRoot;
        [SerializeField]
        private GameObject goLight;
        [SerializeField]
        private GameObject prefabCard;
        [SerializeField]
        private GameObject prefabRareCard;
        [SerializeField]
        private Transform trBoxPos;

        [SerializeField, Header("价钱")]
        private Text txtPriceSingle;
        [SerializeField]
        private Text txtPriceTen;
        [SerializeField]
        private Text txtTicketSingle;
        [SerializeField]
        private Text txtTicketTen;

        /// <summary>
        /// Parsed from SpecialValueDic in InitData. These are spent only when the player holds no
        /// draw tickets.
        /// </summary>
        private int price1;
        private int price10;
        /// <summary>
        /// True while the first-draw guide runs. The guided single draw is free and then clears
        /// this flag.
        /// </summary>
        private bool isGuide = true;
        private float btnIllustrateY;
        /// <summary>
        /// Static so it survives the close and reopen done by OnBtnContinueClick. When false,
        /// OnUIClose skips its cleanup and PlayShowAni skips the intro. OnBtnClose sets it back to
        /// true.
        /// </summary>
        private static bool isClose = true;
        /// <summary>
        /// Timestamp at which the wish set next rerolls. RefreshTime counts down to it.
        /// </summary>
        private long endTime;
        /// <summary>
        /// Home exp captured on show. OnBtnContinueClick subtracts it to get the exp gained from
        /// the draws.
        /// </summary>
        private int oriExp;
        /// <summary>
        /// Trim IDs from the last draw, one or ten entries. They are indexed in step with the
        /// children of trSingleRoot or trTenRoot.
        /// </summary>
        private List<int> reward = new List<int>();
        private List<DrawCardItem> drawCardItems = new List<DrawCardItem>();
        /// <summary>
        /// Set 4.2 s after PlayAni starts and cleared when the box opens, so each draw can open the
        /// box only once.
        /// </summary>
        private bool isCanClickBox;
        private Animation aniDrawCard;
        /// <summary>
        /// Frame-time accumulator, so RefreshTime runs about every 0.2 s instead of every frame.
        /// </summary>
        private float t;

        public static void Show()
        {
            // The dialog is queued instead of opened directly. OnUIClose calls TryDequeue so the
            // next queued dialog can run.
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod.Ins.OverlayHotFix("DrawCardDialog");
            }, DialogType.House, "梦幻家居", false);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            txtOne.text = LocalizedUtil.T("DrawCardDialog_Content_BtnSigle_TxtWish") + "<size=48>x1</size>";
            txtTen.text = LocalizedUtil.T("DrawCardDialog_Content_BtnSigle_TxtWish") + "<size=48>x10</size>";
            // Captured before any draw, so later exp differences include every draw made while the
            // dialog is open.
            oriExp = Client.Ins.Home.Vo.Exp;
            InitData();
            goReward.SetActive(false);
            UpdateView();
            PlayShowAni();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            // A reopen triggered by Continue returns here. It leaves the dialog queue, the
            // decorate button and SmoothFollow movement untouched.
            if (!isClose)
            {
                return;
            }
            if (SingleUiBehaviour<HomeMainBoard>.Ins)
            {
                SingleUiBehaviour<HomeMainBoard>.Ins.RefreshDecorateBtn();
            }
            Client.Ins.DialogQueue.TryDequeue();
            if (Game.SmoothFollow.Ins)
            {
                Game.SmoothFollow.Ins.IsCanMove = true;
            }
        }

        private void Update()
        {
            t += Time.deltaTime;
            if (t > 0.2f)
            {
                t = 0;
                RefreshTime();
            }
        }

        private void PlayShowAni()
        {
            // Recorded before the isClose check, so OnBtnClose has a resting position even when
            // the intro is skipped.
            btnIllustrateY = trBtnIllustrate.localPosition.y;
            if (!isClose)
            {
                return;
            }
            FX.EffectManager.Ins.PopupDialogShow(trContent, imgMask);
            // The button starts 230 above its rest position, drops to 40 below it in 0.3 s, then
            // settles back in 0.2 s, which gives a bounce.
            trBtnIllustrate.transform.SetLocalPositionY(btnIllustrateY + 230);
            trBtnIllustrate.DOLocalMoveY(btnIllustrateY - 40, 0.3f).OnComplete(() =>
            {
                trBtnIllustrate.DOLocalMoveY(btnIllustrateY, 0.2f);
            });
        }

        private void InitData()
        {
            goMask.SetActive(true);
            var freeTime = long.Parse(Client.Ins.SubIsland.SpecialValueDic["DrawCardRefreshTime"]);
            arrow.SetActive(false);
            // Taken on first use or while guide 24 is unfinished. A new window starts now, wishes
            // are rerolled, and only the free button is shown. After 1 s, the arrow and a
            // BlackTipMask highlight the free button and the input mask lifts.
            if (Client.Ins.Activity.DrawStartTime == 0 || Client.Ins.Guide.Guide24.isEnd == false)
            {
                Client.Ins.Activity.DrawStartTime = DateTime.Now.ToTimeStamp();
                endTime = Client.Ins.Activity.DrawStartTime + freeTime;
                RefreshWish();
                isGuide = true;
                trBtnFree.gameObject.SetActive(true);
                trBtnSingle.gameObject.SetActive(false);
                Wait(() =>
                {
                    arrow.SetActive(true);
                    BlackTipMask.Show(trBtnFree.localPosition, 1);
                    goMask.SetActive(false);
                }, 1);
            }
            else
            {
                trBtnFree.gameObject.SetActive(false);
                trBtnSingle.gameObject.SetActive(true);
                isGuide = false;
                var nowTime = DateTime.Now.ToTimeStamp();
                endTime = Client.Ins.Activity.DrawStartTime + freeTime;
                // Advances endTime by whole periods until it lies in the future, rerolling wishes
                // once if any window has elapsed. For example, with start 1000, period 3600 and
                // now 9000, endTime goes 4600, then 8200, then 11800, and DrawStartTime becomes
                // 8200.
                while (endTime <= nowTime)
                {
                    RefreshWish();
                    while (endTime <= nowTime)
                    {
                        endTime += freeTime;
                    }
                }
                goMask.SetActive(false);
                // Stores the start of the current window, so the next open computes the same
                // endTime.
                Client.Ins.Activity.DrawStartTime = endTime - freeTime;
            }

            price1 = int.Parse(Client.Ins.SubIsland.SpecialValueDic["DrawCard1Price"]);
            price10 = int.Parse(Client.Ins.SubIsland.SpecialValueDic["DrawCard10Price"]);
            txtPriceSingle.text = price1.ToString();
            txtPriceTen.text = price10.ToString();
            RefreshTime();
        }


        /// <summary>
        /// Clears the chosen wish and collects every trim with IsVIP == 2, in dictionary order. It
        /// then stores six consecutive entries from a random start as the wish IDs.
        /// </summary>
        private void RefreshWish()
        {
            Client.Ins.Activity.WishID.Clear();
            Client.Ins.Activity.SelectWishIndex = -1;
            goAdd.gameObject.SetActive(true);
            imgSelect.transform.parent.gameObject.SetActive(false);
            var lst = new List<int>();
            foreach (var item in Client.Ins.Home.Config.TrimDataDict)
            {
                if (item.Value.IsVIP == 2)
                {
                    lst.Add(item.Value.ID);
                }
            }
            // Random.Range with ints excludes the upper bound, so the window starts at 0 to
            // Count-6. With 10 entries it starts at 0–4. GetRange throws if fewer than 6 entries
            // exist.
            Client.Ins.Activity.WishID = lst.GetRange(UnityEngine.Random.Range(0, lst.Count - 5), 6);
        }

        private void RefreshTime()
        {
            var nowTime = DateTime.Now.ToTimeStamp();
            var time = endTime - nowTime;

            // Once the window has expired, endTime is rolled forward by whole periods in the same
            // way as InitData, and the wishes are rerolled. The text still uses the time computed
            // before the roll.
            if (time <= 0)
            {
                var freeTime = long.Parse(Client.Ins.SubIsland.SpecialValueDic["DrawCardRefreshTime"]);
                var stamp = DateTime.Now.ToTimeStamp();
                while (endTime <= stamp)
                {
                    endTime += freeTime;
                }
                Client.Ins.Activity.DrawStartTime = endTime - freeTime;
                RefreshWish();
            }
            txtTime.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(time);
        }

        private void UpdateView()
        {
            var data = Client.Ins.Activity;
            // A selected wish that the player already owns (bag info is non-null) is dropped, so
            // the slot reverts to the add button.
            if (data.SelectWishIndex > -1 && Client.Ins.Home.GetTrimBagInfo(data.WishID[data.SelectWishIndex], false) != null)
            {
                data.SelectWishIndex = -1;
            }
            var isUse = data.SelectWishIndex > -1;
            imgSelect.transform.parent.gameObject.SetActive(isUse);
            goAdd.SetActive(!isUse);
            if (isUse)
            {
                imgSelect.sprite = Client.Ins.Home.GetTrimData(data.WishID[data.SelectWishIndex]).GetResourceSprite(0, false);
                imgSelect.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgSelect.sprite, new Vector2(200, 200));
            }

            // Holding any ticket shows the ticket counters instead of prices, as held over needed.
            // For example, 3 tickets shows "3/1" and "3/10".
            var ticket = (int)Client.Ins.Bag.AcquireItemInfo((int)ItemType.DrawTicket).Amount;
            txtTicketSingle.transform.parent.gameObject.SetActive(ticket > 0);
            txtTicketTen.transform.parent.gameObject.SetActive(ticket > 0);
            txtPriceSingle.transform.parent.gameObject.SetActive(ticket == 0);
            txtPriceTen.transform.parent.gameObject.SetActive(ticket == 0);
            if (ticket > 0)
            {
                txtTicketSingle.text = ticket.ToString() + "/" + 1;
                txtTicketTen.text = ticket.ToString() + "/" + 10;
            }
            UpdateTipDraw();
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            UpdateView();
        }

        public void OnBtnClose()
        {
            isClose = true;
            trBtnIllustrate.DOLocalMoveY(btnIllustrateY + 230, 0.3f);
            goLight.SetActive(false);
            FX.EffectManager.Ins.PopupDialogClose(trContent, imgMask, () =>
            {
                UIMod.Ins.Back(true);
            });
        }

        public void OnSingleDraw()
        {
            var ticket = (int)Client.Ins.Bag.AcquireItemInfo((int)ItemType.DrawTicket).Amount;
            // Outside the guide, one ticket is used if any is held. Otherwise price1 diamonds are
            // spent, and the method returns if SpendDiamond fails. The guided draw skips payment
            // entirely.
            if (!isGuide)
            {
                if (ticket == 0 && !Client.Ins.Player.SpendDiamond(price1))
                {
                    return;
                }
                if (ticket > 0)
                {
                    Client.Ins.Bag.AcquireItemInfo((int)ItemType.DrawTicket).ChangeAmount(-1);
                }
            }
            if (isGuide)
            {
                SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                isGuide = false;
                trBtnFree.gameObject.SetActive(false);
                Client.Ins.Guide.Guide24.EndGuide();
            }
            // Every single draw adds 500 exchange points, including the guided one.
            Client.Ins.Home.AddExchangePoint(500);
            var isBest = GetSingleDraw();
            var lst = new List<bool>();
            lst.Add(isBest);
            InitReward(lst);
            UpdateTipDraw();
            PlayAni(true);
        }

        private void Wait(Action ac, float t)
        {
            StartCoroutine(_Wait(ac, t));
        }

        private System.Collections.IEnumerator _Wait(Action ac, float t)
        {
            yield return new WaitForSecondsRealtime(t);
            ac?.Invoke();
        }


        public void OnTenDraw()
        {
            var ticket = (int)Client.Ins.Bag.AcquireItemInfo((int)ItemType.DrawTicket).Amount;
            // With no tickets, price10 diamonds are spent. With 1–9 tickets, DrawCardTipsDialog
            // offers to buy the rest and no draw happens here. With 10 or more tickets, exactly 10
            // are used.
            if (ticket == 0 && !Client.Ins.Player.SpendDiamond(price10))
            {
                return;
            }
            if (ticket > 0 && ticket < 10)
            {
                DrawCardTipsDialog.Show(price10);
                return;
            }
            if (ticket > 0)
            {
                Client.Ins.Bag.AcquireItemInfo((int)ItemType.DrawTicket).ChangeAmount(-10);
            }
            TenDraw();
        }

        /// <summary>
        /// Public so DrawCardTipsDialog can run it after payment. The ten rolls are sequential, so
        /// each one sees the pity counters left by the previous roll.
        /// </summary>
        public void TenDraw()
        {
            Client.Ins.Home.AddExchangePoint(5000);
            var arr = new bool[10];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = GetSingleDraw();
            }
            InitReward(arr.ToList());
            UpdateTipDraw();
            PlayAni(false);
        }

        /// <summary>
        /// A rare result picks uniformly from the wish IDs. The chosen wish is appended once more,
        /// so with six wishes it has a 2/7 chance and each other wish has 1/7. An ordinary result
        /// picks uniformly from OrdinaryID. All rewards are added to the home before any animation
        /// plays.
        /// </summary>
        private void InitReward(List<bool> best)
        {
            reward.Clear();
            var activityInfo = Client.Ins.Activity;
            foreach (var isBest in best)
            {
                if (isBest)
                {
                    var bestTrims = new List<int>(activityInfo.WishID);
                    if (activityInfo.SelectWishIndex > -1)
                    {
                        bestTrims.Add(bestTrims[activityInfo.SelectWishIndex]);
                    }
                    reward.Add(bestTrims[UnityEngine.Random.Range(0, bestTrims.Count)]);
                }
                else
                {
                    reward.Add(activityInfo.OrdinaryID[UnityEngine.Random.Range(0, activityInfo.OrdinaryID.Count)]);
                }
            }

            foreach (var item in reward)
            {
                Client.Ins.Home.AddOneTrim(item);
            }
        }

        private void UpdateTipDraw()
        {
            // Shows the draws left until LotteryCount reaches 30, where a rare is forced. For
            // example, a count of 12 shows 18.
            txtTipDraw.text = LocalizedUtil.T("DrawCardDialog_TxtTip", 30 - Client.Ins.Activity.LotteryCount);
        }

        public void OnAddWish()
        {
            DrawCardWishDialog.Show();
        }

        public void OnBtnIllustrateClick()
        {
            DrawCardIllustrateDialog.Show();
        }

        /// <summary>
        /// Returns true for a rare card and updates the pity counters. A rare comes from a roll
        /// below RareProbability, from the tenth ordinary draw when the current 30-draw block has
        /// no rare yet, or from LotteryCount reaching 30. BestCount of 3 or more forces an ordinary
        /// card, overriding every rare source.
        /// </summary>
        private bool GetSingleDraw()
        {
            bool result = false;
            float randNum = UnityEngine.Random.Range(0f, 1f);
            var activity = Client.Ins.Activity;
            if (randNum < activity.RareProbability)
            {
                result = true;
            }
            else if (activity.LotteryCount == 10 && activity.BestCount == 0)
            {
                result = true;
            }
            // ThirtyLotteryCount marks 30-draw blocks. Its reset of BestCount happens before the
            // cap check, so the draw that closes a block can be rare again.
            activity.ThirtyLotteryCount++;
            if (activity.ThirtyLotteryCount >= 30)
            {
                activity.BestCount = 0;
                activity.ThirtyLotteryCount = 0;
            }
            if (activity.LotteryCount == 30)
            {
                result = true;
            }
            if (activity.BestCount >= 3)
            {
                result = false;
            }
            // An ordinary card adds one to the streak. A rare card resets the streak and counts
            // toward the block cap. For example, LotteryCount 10 with BestCount 0 and a failed
            // roll gives a rare, leaving LotteryCount 0 and BestCount 1.
            if (!result)
            {
                activity.LotteryCount++;
            }
            else
            {
                activity.BestCount++;
                activity.LotteryCount = 0;
            }

            return result;
        }

        public void OnBtnContinueClick()
        {
            var isFlip = true;
            // Stops at the first unflipped card. On the first press, unflipped cards are flipped
            // and the method returns, so a second press is needed to continue.
            foreach (var item in drawCardItems)
            {
                isFlip = item.IsFlip;
                if (!isFlip)
                {
                    break;
                }
            }

            if (!isFlip)
            {
                foreach (var item in drawCardItems)
                {
                    item.Flip();
                }
                return;
            }

            trAni.DestroyAllChildren();
            goReward.SetActive(false);
            var deltaExp = Client.Ins.Home.Vo.Exp - oriExp;
            var trRewardIcons = new List<Transform>();
            if (MainDialog.Ins)
            {
                // Slot transforms are paired by index with reward. Each decoration effect flies
                // from a card slot, and the first effect's completion also shows the total exp
                // gained since the dialog opened.
                if (reward.Count == 1)
                {
                    trRewardIcons.Add(trSingleRoot.GetChild(0));
                }
                else if (reward.Count == 10)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        trRewardIcons.Add(trTenRoot.GetChild(i));
                    }
                }
                for (int i = 0; i < trRewardIcons.Count; i++)
                {
                    int j = i;
                    FX.EffectManager.Ins.ShowDecorationEffect(reward[i], trRewardIcons[i], () =>
                    {
                        if (deltaExp > 0)
                        {
                            if (j == 0)
                            {
                                if (j == 0)
                                {
                                    FX.EffectManager3D.Ins.AddHomeExpEffect(MainDialog.Ins.trans_EffAddExp.position, deltaExp, null, MainDialog.Ins.transform);
                                }
                            }
                        }
                    });
                }
            }
            // Sets the music volume to 1 after the fade in PlayAni, but only when music is not
            // muted (Vol is 0).
            if (AudioManager.Ins.MusicPlayer.Vol > 0)
            {
                AudioManager.Ins.MusicPlayer.Vol = 1;
            }
            // Must be set before Back, so OnUIClose treats this as a reopen. Show then queues a
            // fresh instance, which reruns InitData and resets the view.
            isClose = false;
            UIMod.Ins.Back(true);
            Show();

            if (!isGuide)
            {
                FX.EffectManager.Ins.ShowExPointEffect(gameObject.transform, 5);
            }
        }

        /// <summary>
        /// Hides the main content and spawns the draw animation under trAni, playing "DrawCard" on
        /// the prefab's third child. Sounds fire at 0.6, 1.4 and 3.7 s, and the box becomes
        /// clickable at 4.2 s, all in real time.
        /// </summary>
        private void PlayAni(bool isSingle)
        {
            if (AudioManager.Ins.MusicPlayer.Vol > 0)
            {
                // Fades the music source down to 0.2 over 1 s while the draw plays.
                DOTween.To(() => AudioManager.Ins.MusicPlayer.Source.volume, x => AudioManager.Ins.MusicPlayer.Source.volume = x, 0.2f, 1
                    ).SetEase(Ease.OutQuad);
            }
            trContent.gameObject.SetActive(false);
            var item = Instantiate(prefabDrawCard, trAni);
            item.GetComponent<DrawCardAni>().IsSingle = isSingle;
            goReward.SetActive(false);
            aniDrawCard = item.transform.GetChild(2).GetComponent<Animation>();
            aniDrawCard.Play("DrawCard");
            Wait(() =>
                {
                    AudioManager.Ins.SfxPlayer.Play($"Audio/OpenCurtain");
                }, 0.6f);
            Wait(() =>
                {
                    AudioManager.Ins.SfxPlayer.Play($"Audio/CloseCurtain");
                }, 1.4f);
            Wait(() =>
                {
                    AudioManager.Ins.SfxPlayer.Play($"Audio/OpenLight");
                }, 3.7f);

            Wait(() =>
            {
                isCanClickBox = true;
            }, 4.2f);
        }


        public void OnOpenBox()
        {
            // Also blocks clicks before PlayAni has ever run, because aniDrawCard is still null
            // then.
            if (aniDrawCard == null || !isCanClickBox)
            {
                return;
            }
            drawCardItems.Clear();
            isCanClickBox = false;
            AudioManager.Ins.SfxPlayer.Play("Audio/no_crit");
            aniDrawCard.Play("DrawCardOpen");
            // Waits 1.45 s for "DrawCardOpen" before dealing cards. A card counts as rare if its
            // ID is among the current wish IDs.
            Wait(() =>
            {
                trSingleRoot.gameObject.SetActive(reward.Count == 1);
                trTenRoot.gameObject.SetActive(reward.Count == 10);
                float delayTime = 0;
                if (reward.Count == 1)
                {
                    var trIcon = trSingleRoot.GetChild(0);
                    int rewardID = reward[0];
                    bool isRare = Client.Ins.Activity.WishID.Contains(rewardID);
                    RewardAni(trIcon, rewardID, isRare, 1f);
                }
                else if (reward.Count == 10)
                {
                    // Ten cards are dealt 0.15 s apart at 0.753 scale, so the last one starts at
                    // 1.5 s. trIcon and rewardID are declared inside the loop, so each closure
                    // captures its own values.
                    for (int i = 0; i < 10; i++)
                    {
                        var trIcon = trTenRoot.GetChild(i);
                        var rewardID = reward[i];
                        delayTime += 0.15f;
                        bool isRare = Client.Ins.Activity.WishID.Contains(rewardID);
                        Wait(() =>
                        {
                            RewardAni(trIcon, rewardID, isRare, 0.753f);
                        }, delayTime);
                    }
                }
                goReward.SetActive(true);
                var btn = goReward.GetComponent<Button>();
                btn.interactable = false;
                var goContinue = goReward.transform.GetChild(3).gameObject;
                goContinue.SetActive(false);
                // Continue stays disabled until the last card has been dealt. That is 0 s for a
                // single draw and 1.5 s for ten.
                Wait(() =>
                {
                    btn.interactable = true;
                    goContinue.SetActive(true);
                }, delayTime);
            }, 1.45f);
        }

        /// <summary>
        /// Spawns the rare or ordinary card prefab under the slot and places it at the box's world
        /// position. It then grows the card from zero scale and moves it to the slot's origin over
        /// 0.6 s. The card is registered in drawCardItems for the flip check in OnBtnContinueClick.
        /// </summary>
        private void RewardAni(Transform trIcon, int rewardID, bool isRare, float size = 1f)
        {
            var item = Instantiate(isRare ? prefabRareCard : prefabCard, trIcon);
            var cardItem = item.GetComponent<DrawCardItem>();
            cardItem.gameObject.SetActive(true);
            var tr = cardItem.transform;
            tr.localScale = size * Vector3.one;
            tr.position = trBoxPos.position;
            cardItem.transform.localScale = Vector3.zero;
            tr.DOScale(Vector3.one * size, 0.6f);
            tr.DOLocalMove(Vector3.zero, 0.6f);
            cardItem.Init(rewardID, isRare);
            drawCardItems.Add(cardItem);
        }
    }
}
