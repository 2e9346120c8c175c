/*
 * Runs the reveal for decoration rewards won from a box. Show passes reward ids, a box type and an
 * optional callback. OnUIShow immediately records the rewards in the player and home data, picks a
 * box skin, and stops Game.SmoothFollow from moving. Opening takes two accepted clicks on
 * ClickOnContinue: the first plays the box sequence through GiftAni, DelayReward and
 * GiftCupAnimation. The second click is accepted only after GiftAnimEnd clears the busy flag; it
 * closes the dialog and flies the rewards out along with an exp effect. NewDecorateAnim relays the
 * animation's fall and end calls back into this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using Spine;
using Spine.Unity;
using UnityEngine;
using XUI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace UI
{
    public class GetNewDecorateDialog : SingleUiBehaviour<GetNewDecorateDialog>
    {
        public Transform Main;
        public GameObject Obj_ContentFX;

        public Transform RewardFrame;

        public UnityEngine.UI.Image Black;
        public UnityEngine.UI.Image Icon;
        public UnityEngine.UI.Image Icon1;

        public UnityEngine.UI.Image Light;
        public UnityEngine.UI.Image Light1;

        public Animator itemAnimator;

        public SkeletonGraphic skeletonGraphic;

        public ParticleSystem particle1;
        public GameObject[] RewardItem;
        public UnityEngine.UI.Image[] RewardIcon;
        public GameObject[] NewTag;
        /// <summary>
        /// Holds one flag per reward. CheckRewardID fills the flags, and GiftAnimEnd reads them to
        /// pop the matching NewTag.
        /// </summary>
        private bool[] isNew;
        public ParticleSystem[] FX_Trail;
        public GameObject Obj_Double;

        /// <summary>
        /// These are the endless rotations of the two light images, kept so OnUIClose can kill
        /// them.
        /// </summary>
        DG.Tweening.Tweener tweener;
        DG.Tweening.Tweener tweener1;

        public static Vector2 ImageMaxSize = new Vector2(350, 350);

        private int[] RewardID;
        private Action action;

        /// <summary>
        /// Stays nonzero until GiftCupAnimation runs. ClickOnContinue opens the box while this
        /// value is above zero and closes the dialog once it reaches zero.
        /// </summary>
        private int openIndex;

        /// <summary>
        /// Set by GiftAni and cleared by GiftAnimEnd. While it is true, continue clicks are
        /// ignored, so the sequence cannot be restarted or cut short.
        /// </summary>
        private bool _isOpen = false;
        
        private MergeForestItemType ItemType;
        
        /// <summary>
        /// Holds the home exp captured at show time. The close path subtracts it from the current
        /// exp to size the exp effect.
        /// </summary>
        private int oriExp = 0;

        public static void Show(int[] rewardID, MergeForestItemType type, Action callBack = null)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] {"UI/GetNewDecorateDialog"}, rewardID, type, callBack);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            
            // The args follow Show's parameter order, and callBack may be null.
            RewardID = (int[]) args[0];
            ItemType = (MergeForestItemType) args[1];
            action = (Action) args[2];

            openIndex = RewardID.Length;

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            Obj_ContentFX.SetActive(false);

            // Captured before AddDataToHome runs below, so the later difference includes any exp
            // those additions grant.
            oriExp = Client.Ins.Home.Vo.Exp;

            Initiate(); //初始化动画

            if (RewardID.Length > 1)
            {
                itemAnimator.SetBool("IsOne", false);
            }
            else
            {
                itemAnimator.SetBool("IsOne", true);
            }

            // Counters and isNew flags are set while the home data is still in its pre-reward
            // state, before the ids are added below.
            CheckRewardID(); //检查摆件和是否双倍;
            for (int i = 0; i < RewardID.Length; i++)
            {
                //数据添加到系统装修摆件数据中
                AddDataToHome(RewardID[i]);
            }

            // During guide big step 8, the first box opening is recorded before the skin is set,
            // and Guide9 is advanced afterwards. FreeDecorateGuide handles this step again on
            // close.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 8)
                {
                    Client.Ins.Player.RenovateFirstOpenDecorateBox();
                }
            }

            if (ItemType == MergeForestItemType.BoxAdornmentRare)
            {
                RareBoxState();
            }
            else
            {
                NormalBoxState();
            }

            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 8)
                {
                    Client.Ins.Guide.Guide9.UpStep();
                }
            }

            // Movement stays off until OnUIClose turns it back on.
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
        }

        private void Initiate()
        {
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);

            // Each light turns 180 degrees every 3 seconds at constant speed. Incremental looping
            // with -1 repeats keeps adding rotation forever.
            tweener = Light.transform.DORotate(new Vector3(0, 0, 180), 3).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);
            tweener1 = Light1.transform.DORotate(new Vector3(0, 0, 180), 3).SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental);

            for (int i = 0; i < RewardItem.Length; i++)
            {
                RewardItem[i].SetActive(false);
            }

            // RewardItem and RewardIcon need at least as many entries as there are reward ids, and
            // any slots past that count stay hidden. Icons are sized by ImageScaleHelper to fit
            // within 350 by 350.
            for (int i = 0; i < RewardID.Length; i++)
            {
                RewardItem[i].SetActive(true);
                RewardIcon[i].sprite = Client.Ins.Home.GetImageByUnknownID(RewardID[i], "UI");
                RewardIcon[i].GetComponent<RectTransform>().sizeDelta =
                    ImageScaleHelper.GetImageSizeWithLimit(RewardIcon[i].sprite, new Vector2(350, 350));
            }

            foreach (var tag in NewTag)
            {
                tag.SetActive(false);
            }

            Obj_Double.SetActive(false);
        }

        //稀有礼盒特殊状态
        private void RareBoxState()
        {
            skeletonGraphic.Skeleton.SetSkin("purple");
        }

        private void NormalBoxState()
        {
            skeletonGraphic.Skeleton.SetSkin("green");
        }

        private void PlayOpenEffect()
        {
            // Plays open2 for multiple rewards and open1 for a single reward, on track 0 without
            // looping.
            if (RewardID.Length > 1)
            {
                skeletonGraphic.AnimationState.SetAnimation(0, "open2", false);
            }
            else
            {
                skeletonGraphic.AnimationState.SetAnimation(0, "open1", false);
            }
        }

        //检查摆件和是否双倍
        private void CheckRewardID()
        {
            // With two or more rewards, the Renovate counter methods run once per id; a single
            // reward uses the Add methods instead. In both branches, an id found in TrimDataDict
            // is looked up as trim data and any other id as decorate data. A BelongsBox value of 0
            // picks the plain counter, and any other value picks the Treasure counter.
            if (RewardID.Length > 1)
            {
                foreach (var items in RewardID)
                {
                    if (Client.Ins.Home.Config.TrimDataDict.ContainsKey(items))
                    {
                        if (Client.Ins.Home.GetTrimData(items).BelongsBox == 0)
                        {
                            Client.Ins.Player.RenovateCanDoubleDecorate();
                        }
                        else
                        {
                            Client.Ins.Player.RenovateCanDoubleDecorateTreasure();
                        }
                    }
                    else
                    {
                        if (Client.Ins.Home.GetDecorateItemData(items).BelongsBox == 0)
                        {
                            Client.Ins.Player.RenovateCanDoubleDecorate();
                        }
                        else
                        {
                            Client.Ins.Player.RenovateCanDoubleDecorateTreasure();
                        }
                    }
                }
            }
            else
            {
                if (Client.Ins.Home.Config.TrimDataDict.ContainsKey(RewardID[0]))
                {
                    if (Client.Ins.Home.GetTrimData(RewardID[0]).BelongsBox == 0)
                    {
                        Client.Ins.Player.AddCanDoubleDecorate();
                    }
                    else
                    {
                        Client.Ins.Player.AddCanDoubleDecorateTreasure();
                    }
                }
                else
                {
                    if (Client.Ins.Home.GetDecorateItemData(RewardID[0]).BelongsBox == 0)
                    {
                        Client.Ins.Player.AddCanDoubleDecorate();
                    }
                    else
                    {
                        Client.Ins.Player.AddCanDoubleDecorateTreasure();
                    }
                }
            }

            // Each isNew flag mirrors CurrentDecorateIsHave for its id. A true result also calls
            // RenovateCanGetNewDecorate, and a false result calls AddCanGetNewDecorate.
            isNew = new bool[RewardID.Length];
            for (int i = 0; i < RewardID.Length; i++)
            {
                if (Client.Ins.Home.Config.CurrentDecorateIsHave(RewardID[i]))
                {
                    isNew[i] = true;
                    Client.Ins.Player.RenovateCanGetNewDecorate();
                }
                else
                {
                    isNew[i] = false;
                    Client.Ins.Player.AddCanGetNewDecorate();
                }
            }
        }

        private void AddDataToHome(int id)
        {
            // Every box decoration entry is scanned for the id, so an id listed twice in the
            // config is added twice. Trims raise the free-decoration task event, plus the floor or
            // wall event where the id qualifies; other items raise the regular decoration event.
            foreach (BoxDecorateItemData Item in Client.Ins.Home.Config.BoxDecorateItemDatas)
            {
                if (Item.ID == id)
                {
                    if (Item.IsTrim)
                    {
                        Client.Ins.Home.AddOneTrim(id);
                        TaskEvent.EventGetFreeDecorations.Trigger(-1); 
                        if (Client.Ins.Home.IsUnknownIDTrimFloor(id))
                            TaskEvent.EventGetFloorDecorations.Trigger(-1);
                        if (Client.Ins.Home.IsUnknownIDTrimWall(id))
                            TaskEvent.EventGetWallDecorations.Trigger(-1);
                    }
                    else
                    {
                        Client.Ins.Home.AddOneDecorate(id);
                        TaskEvent.EventGetRegularDecorations.Trigger((-1));
                    }

                    // The callback is cleared after its first call, so it runs at most once per
                    // show even with several rewards. It runs here, during OnUIShow, rather than
                    // when the dialog closes.
                    action?.Invoke();
                    action = null;
                }
            }
        }

        public void ClickOnContinue()
        {
            if (_isOpen)
            {
                return;
            }

            Debug.Log("click continue");
            // An openIndex above zero means the box has not been opened yet.
            if (openIndex > 0)
            {
                GiftAni();
            }
            else
            {
                Obj_ContentFX.SetActive(false);
                // Everything after the close animation runs in this callback: the exp gain is
                // measured, the dialog is popped, and fly-out effects start only for the first two
                // reward ids, from Icon and Icon1.
                Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, (() =>
                {
                    var deltaExp = Client.Ins.Home.Vo.Exp - oriExp;
                    UIMod<ModMenu>.Ins.Back();
                    if (RewardID.Length > 1)
                    {
                        Singleton<EffectManager>.Ins.ShowDecorationEffect(RewardID[0], Icon.transform,
                            () =>
                            {
                                // The exp effect hangs off the completion of the first reward's
                                // effect and plays only for a positive gain. For example, 120 now
                                // minus 100 at show time gives 20.
                                if (deltaExp > 0)
                                {
                                    Singleton<EffectManager3D>.Ins.AddHomeExpEffect(MainDialog.Ins.trans_EffAddExp.position, deltaExp, null, MainDialog.Ins.transform);
                                }
                            });
                        Singleton<EffectManager>.Ins.ShowDecorationEffect(RewardID[1], Icon1.transform);
                    }
                    else
                    {
                        Singleton<EffectManager>.Ins.ShowDecorationEffect(RewardID[0], Icon.transform, () =>
                        {
                            if (deltaExp > 0)
                            {
                                Singleton<EffectManager3D>.Ins.AddHomeExpEffect(MainDialog.Ins.trans_EffAddExp.position, deltaExp, null, MainDialog.Ins.transform);
                            }
                        });
                    }

                    FreeDecorateGuide();
                }));

                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            }
        }

        public override void OnUIClose()
        {
            // Restores movement and kills both light tweens. The null-conditional calls cover a
            // close that happens before Initiate has run.
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
            tweener?.Kill();
            tweener1?.Kill();
            base.OnUIClose();
        }

        private void FreeDecorateGuide()
        {
            // In guide step 8, the black tip mask is closed if it exists, and Guide9 checks its
            // next step. In every other case, the next queued dialog is tried.
            if (GameClient.Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 8)
                {
                    if (SingleUiBehaviour<BlackTipMask>.Ins)
                        SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                    Client.Ins.Guide.Guide9.CheckGuide();
                }
                else
                {
                    Client.Ins.DialogQueue.TryDequeue();
                }
            }
            else
            {
                Client.Ins.DialogQueue.TryDequeue();
            }
        }

        /// <summary>
        /// 点击礼物打开礼物
        /// </summary>
        public void GiftAni()
        {
            PlayOpenEffect();

            // The busy flag is raised here and stays up until GiftAnimEnd, which NewDecorateAnim
            // calls.
            _isOpen = true;
            //点击礼物盒子后的动画
            if (RewardID.Length > 1)
            {
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.DecorateBoxDouble);
            }
            else
            {
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.DecorateBox);
            }

            StartCoroutine(DelayReward());
        }

        private IEnumerator DelayReward()
        {
            // There are two waits of 0.5199 s each: the particles start after the first, and the
            // reveal begins about 1.04 s after the click.
            yield return new WaitForSeconds(0.5199f);
            particle1.Play();
            yield return new WaitForSeconds(0.5199f);
            GiftCupAnimation();
        }

        //礼物开启
        public void GiftCupAnimation()
        {
            Obj_ContentFX.SetActive(true);
            // The reveal is handed to itemAnimator through its Item parameter. Setting openIndex
            // to 0 makes the next accepted click close the dialog.
            itemAnimator.SetInteger("Item",1);

            if (RewardID.Length > 1)
            {
                Obj_Double.SetActive(true);
            }

            foreach (var trail in FX_Trail)
            {
                trail.Play();
            }

            openIndex = 0;
        }

        //礼盒落地
        public void GiftAnimFallGround()
        {
            // Trails stop emitting on landing; their particles are cleared later, in GiftAnimEnd.
            foreach (var trail in FX_Trail)
            {
                trail.Stop();
            }
        }

        //礼物动画结束
        public void GiftAnimEnd()
        {
            // Clears the busy flag so the closing click is accepted, and wipes the trail
            // particles. It then pops in each flagged reward's NewTag by scaling it from 0 to 1.1
            // in 0.3 s and settling it at 1 in 0.1 s.
            _isOpen = false;
            foreach (var trail in FX_Trail)
            {
                trail.Clear();
            }

            for (int i = 0; i < RewardID.Length; i++)
            {
                if (isNew[i])
                {
                    var tag = NewTag[i];
                    tag.SetActive(true);
                    tag.transform.localScale = Vector3.zero;
                    tag.transform.DOScale(1.1f, 0.3f).OnComplete(() =>
                    {
                        tag.transform.DOScale(1f, 0.1f);
                    });
                }
            }
        }
    }
}
