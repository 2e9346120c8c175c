/*
 * Level-up popup. On show it builds and grants the level rewards, saves the game, then plays a
 * timed intro. The intro switches the level number from the old value to the new one. It also runs
 * level-based triggers. Show keeps the opened UI group in a static field so OnClickBack can close
 * exactly that group. Closing plays the collect effects, saves again, advances the dialog queue,
 * fires the map-lock event and runs a one-shot guide callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using static GameClient.MapLockCondModule;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class LevelUpgradeDialog : SingleUiBehaviour<LevelUpgradeDialog>
{
    /// <summary>
    /// Runs once on close and is then cleared, so each assignment fires at most one time.
    /// </summary>
    public Action GuideAction;

    public Text Level;
    public Transform CreatePos;
    public TaskRewardItem rewardItemPre;
    public Button MaskBtn;

    [Header("动效")]
    public Transform Caidai;
    public Transform Title;
    public Transform Light;
    public Transform LevelTran;
    public CanvasGroup Reward;
    public Transform BtnContinue;
    public Image levelImg;
    public RectTransform huangGuan;
    public Animation buttonScale;
    
    private LevelExpData levelExpData;
    
    private static UIGroup uiGroup;

    public static void Show()
    {
        // Kept static because OnClickBack closes this exact group through BackSpecified.
        uiGroup = UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/LevelUpgradeDialog");
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        SmoothFollow.Ins.IsCanMove = false;
        InitData();
        InitAni();
        AudioManager.Ins.ShowDialogAudioClip();
        
        CheckNextProgress();
        StatEvent.Level_Up.Trigger("level_up_main", Client.Ins.Experience.NowLevel, "time_level_up", Client.Ins.Game.playedDateReal);
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        SmoothFollow.Ins.IsCanMove = true;
    }

    public void InitAni()
    {
        // Every animated element is reset to hidden or offset first, so the coroutine always
        // starts from the same state.
        Caidai.GetComponent<RectTransform>().anchoredPosition=new Vector2(0,300);
        LevelTran.localScale=Vector3.zero;
        Title.localScale=Vector3.zero;
        Light.localScale=Vector3.zero;
        BtnContinue.localScale=Vector3.zero;
        Reward.alpha=0;
        
        huangGuan.localScale=Vector3.zero;
        
        StartCoroutine(Ani());
    }

    /// <summary>
    /// Timed intro. Each wait lets the previous tweens start before the next element appears. The
    /// level text changes when the second pop of LevelTran completes.
    /// </summary>
    private IEnumerator Ani()
    {
        AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Bonus);
        Caidai.GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);
        yield return new WaitForSeconds(0.15f);
        LevelTran.DOScale(1.2f, 0.2f);
        LevelTran.DOScale(1f, 0.1f);
        yield return new WaitForSeconds(0.2f);
        huangGuan.DOScale(1f, 0.1f);
        huangGuan.DOAnchorPosY(105f, 0.2f).OnComplete((()=>
        {
            huangGuan.DOAnchorPosY(125f, 0.1f);
        }));
        levelImg.DOFillAmount(1f, 0.3f);
        yield return new WaitForSeconds(0.25f);
        LevelTran.DOScale(1.2f, 0.2f).SetEase(Ease.InSine).OnComplete(() =>
        {
            // The label first showed NowLevel − 1; it is switched to the new level here. For
            // example, reaching level 6 shows "5", then "6".
            Level.text = Client.Ins.Experience.NowLevel.ToString();
            LevelTran.DOScale(1, 0.1f).SetEase(Ease.InSine);
        });
        Light.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.2f);
        Title.DOScale(1.2f, 0.2f).OnComplete(() =>
        {
            Title.DOScale(1, 0.1f);

        });
        Reward.DOFade(1, 0.2f);
        buttonScale.Play();
        // The mask button is enabled only after all waits in the sequence have passed.
        MaskBtn.enabled = true;
    }
    
    public void InitData()
    {
        // Starts one below the current level so the animation can count up to the new value.
        Level.text = (Client.Ins.Experience.NowLevel-1).ToString();
        levelExpData = Client.Ins.Experience.GetLevelUpReward();

        CreateReward();
        // Rewards are granted and saved as soon as the dialog opens, before the player closes it.
        AchieveReward();
    }

    public void CreateReward()
    {
        for (int i = 0; i < levelExpData.levelRewards.Count; i++)
        {
            // The template is bound with each reward's data and then cloned, so each clone keeps
            // the values bound just before it was made.
            rewardItemPre.BindData(Utility.Ins.GetTaskSpriteByName(levelExpData.levelRewards[i].Data.ID.ToString()), 
                levelExpData.levelRewards[i].Data.ItemType, levelExpData.levelRewards[i].Amount);
 
            GameObject g = Instantiate(rewardItemPre.gameObject, CreatePos);
            g.SetActive(true);
            rewardItems.Add(g.GetComponent<TaskRewardItem>());
        }
    }

    private List<TaskRewardItem> rewardItems = new List<TaskRewardItem>();

    public void AchieveReward()
    {
        for (int i = 0; i < rewardItems.Count; i++)
        {
            rewardItems[i].InitAddReward();
        }
        Client.Ins.SaveLocalGameData();
    }

    public void ReceiveAward()
    {
        for (int i = 0; i < rewardItems.Count; i++)
        {
            // Closing only plays the collect effects, because granting already happened in
            // AchieveReward.
            rewardItems[i].EffectCollect();
        }
        Client.Ins.SaveLocalGameData();
    }

    public void OnClickBack()
    {
        ReceiveAward();
        //关闭，并解锁下一个奖励
        ModMenu.Ins.BackSpecified(uiGroup);
        // The next queued dialog is released only after this group is closed.
        Client.Ins.DialogQueue.TryDequeue();
        
        MapLockCondEvent.Trigger();

        // Floater goods are created on every close from level 6 upward.
        if (Client.Ins.Experience.NowLevel>=6)
        {
            FloaterManager.Ins.CreateGoods();
        }
        
        GuideAction?.Invoke();
        GuideAction = null;
        AudioManager.Ins.CloseDialogAudioClip();
    }

    void CheckNextProgress()
    {
        MainDialog.Ins.RefreshBtnWho();
        // When the decoration slot's unlock level equals the new level, a friend guide is queued.
        if (Client.Ins.Home.GetDecoratePosData(1801004).UnlockLevel == Client.Ins.Experience.NowLevel)
        {
            if (Client.Ins.NewNetWork.IsInNPCModel)
            {
                // This return leaves the whole method, so the level 6 and level 8 checks are
                // skipped too while in NPC mode.
                return;
            }
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                Client.Ins.Guide.JudgeIsGuiding(20);
            },
            DialogType.Guide,"好友引导");
        }
        if (Client.Ins.Experience.NowLevel == 6)
        {
            // The StartSevenDay guard keeps the seven-day activity from being started twice. Its
            // early return also skips the level 8 check, though at level 6 that check cannot match
            // anyway.
            if (Client.Ins.Activity.StartSevenDay)
            {
                return;
            }
            Client.Ins.Activity.IsStartedSeven = true;
            Client.Ins.Activity.StartSevenDay = true;
            Client.Ins.Activity.OpenTime = DateTime.Now.ToTimeStamp();
            // The seven-day activity ends eight days after the moment it opened. OpenTimeZero
            // keeps the start of that day.
            Client.Ins.Activity.EndTime = Client.Ins.Activity.OpenTime.ToDateTime().AddDays(8).ToTimeStamp();
            Client.Ins.Activity.OpenTimeZero = DateTime.Now.Date.ToTimeStamp();
            ActivityModule.SetTimeLimitedActivity(ActivityType.SevenDayGift, Client.Ins.Activity.OpenTime.ToDateTime(), 
                Client.Ins.Activity.OpenTime.ToDateTime().AddDays(8));
            ActivityModule.RegisterRedPoint(ActivityType.SevenDayGift, Client.Ins.Activity.IsNeedShowRedTip);
        }
        if (Client.Ins.Experience.NowLevel == 8)
        {
            Client.Ins.Game.CalcSweetDays();
        }
    }
}
