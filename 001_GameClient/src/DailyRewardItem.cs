/*
 * Shows one day of the daily-task streak reward row, choosing its background, title, finished mark
 * and opacity from the bound TopTaskData's state. DailyTaskDialog creates one per top-task entry
 * and calls BindData on it. It then calls Fresh on all of them through RefreshTop whenever the
 * state changes. Only today's entry gets a click handler, and only when every daily task is done
 * and the finish reward is unclaimed. OnClickReward claims it, flies a copy of the reward icon to
 * the dialog's collect bar and redraws the row as received.
 */
using DG.Tweening;
using GameClient;
using Game;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FX;
using XPlugin.Data.Json;

/// <summary>
/// Daily Rewards Item
/// </summary>
public class DailyRewardItem : MonoBehaviour
{
    [Header("标题")]
    public GameObject TodayTitle;
    public GameObject CanReceiveTitle;
    public GameObject CanReceiveLight;

    [Header("背景")]
    public Image ItemBG;
    public Sprite Img_taday;
    public Sprite Img_tomorrow;
    public Sprite Img_yesterday;

    [Header("完成")]
    public CanvasGroup canvasGroup;
    public GameObject Finish;

    [Header("奖励")]
    public Image Reward;
    public Button Btn_Reward;
    public Animation Ani_Scale;//闪星动画

    [Header("VIP")]
    public Text TxtExpNum;

    int _rewardId;
    TopTaskData topTaskData;

    public void BindData(TopTaskData topTask)
    {
        topTaskData = topTask;
        Fresh();
    }

    public void Fresh()
    {
        Reward.sprite = Utility.Ins.GetSpriteByID(topTaskData.Data.id);
        Reward.preserveAspect = true;
        Reward.enabled = true;
        CanReceiveTitle.SetActive(false);
        CanReceiveLight.SetActive(false);
        TodayTitle.SetActive(false);
        canvasGroup.alpha = 1f;
        Finish.SetActive(false);
        // Fresh runs again after every claim and refresh, so the handler is removed first; without
        // this, repeated calls would stack listeners and one click would run OnClickReward several
        // times.
        Btn_Reward.onClick.RemoveListener(OnClickReward);

        // Shown as an "X" prefix and the number, e.g. "X5" for a VIPExp of 5.
        TxtExpNum.text = string.Format("X{0}", topTaskData.VIPExp);

        switch (topTaskData.GetTopTaskState())
        {
            case TopTaskState.NORMAL:  //明天的
                ItemBG.sprite = Img_tomorrow;
                break;
            case TopTaskState.RECEIVED://昨天的
                Finish.SetActive(true);
                ItemBG.sprite = Img_yesterday;
                canvasGroup.alpha = 0.7f;
                break;
            case TopTaskState.TODAY:   //今天的
                TodayTitle.SetActive(true);
                ItemBG.sprite = Img_taday;
                // Claimable only when all daily tasks are finished and the finish reward flag is
                // still false; otherwise today shows just its title.
                if (Client.Ins.Tasks.DetectDailyRewardFinish() && !Client.Ins.Tasks.GetDailyFinishReward)
                {
                    //完成可以领取状态
                    TodayTitle.SetActive(false);
                    CanReceiveTitle.SetActive(true);
                    Btn_Reward.onClick.AddListener(OnClickReward);
                    CanReceiveLight.SetActive(true);
                    Ani_Scale.Play();
                }
                break;
            case TopTaskState.TODAYRECEIVED:         //已领取状态
                TodayTitle.SetActive(true);
                Finish.SetActive(true);
                canvasGroup.alpha = 0.7f;
                break;
        }
    }

    public void OnClickReward()
    {
        Ani_Scale.Stop();
        if (!Client.Ins.Tasks.GetDailyReward())
            return;

        // With 50 or more items already in the bubble list the reward is not granted here and a
        // tip is shown instead.
        if (Client.Ins.MergeForest.BubbleList.Count >= 50)
        {
            CommonTip.Show(LocalizedUtil.T("DAILYREWARDITEM_ONCLICKREWARD"));
            return;
        }
        // The rest runs in the callback and only on success. The icon clone flies to the collect
        // bar; on arrival the goods id is added there and the clone goes back to the pool.
        // Meanwhile IsReceived is set so RefreshTop redraws this row as received.
        Client.Ins.VIP.GetDailyTaskReward(topTaskData.Day, (success) =>
        {
            if (success)
            {
                //飞篮子动效
                GameObject go = Reward.gameObject;
                var clone = EffectManager.Ins.UIPool.Spawn(go);
                clone.GetComponent<Image>().material = null;
                clone.transform.position = Reward.transform.position;
                EffectManager.Ins.DOBackForward(clone.transform, XUI.SingleUiBehaviour<DailyTaskDialog>.Ins.CollectBar.transform, () =>
                {
                    XUI.SingleUiBehaviour<DailyTaskDialog>.Ins.AddCollectBar(topTaskData.Data.id);
                    EffectManager.Ins.UIPool.Despawn(clone, true);
                }, 0.2f, 0.5f);
                StatEvent.Daily_Task_All_Finish.Trigger();
                topTaskData.IsReceived = true;
                XUI.SingleUiBehaviour<DailyTaskDialog>.Ins.RefreshTop();
            }
        });
    }
}
