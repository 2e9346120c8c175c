/*
 * Shows the countdown for one reviving item: a slider filling over the restore interval, an mm:ss
 * label while time remains, and a check mark once done or at zero. SetTime hides the object when
 * the item should not show and reactivates it otherwise, so it can be called again to update.
 */
using System;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SubStageCountDownItem : MonoBehaviour
{
    public Slider timeSlider;
    public Image icon;
    public Transform checkMark;
    public Text timeText;
    RevivingItemInfoBase infoBase;
    int leftTime;

    public void SetData(RevivingItemInfoBase infoBase)
    {
        this.infoBase = infoBase;
        icon.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteSubIsLandByID(Client.Ins.SubItem[this.infoBase.itemId].Img);
        SetTime();
    }
    public void SetTime()
    {
        if (!infoBase.CheckCanShow())
        {
            gameObject.SetActive(false);
            return;
        }
        // Time past the end clamps to 0. Example: restoreInterval 300 with 120 s left gives slider
        // 0.6 and label 02:00.
        leftTime = (int) Mathf.Max(0.0f, infoBase.endTime - TimeUtil.Timestamp);
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        checkMark.gameObject.SetActive(infoBase.hasDone||leftTime == 0);
        timeText.gameObject.SetActive((leftTime > 0));
        timeSlider.value = (infoBase.restoreInterval - leftTime) / (float)infoBase.restoreInterval;
        TimeSpan time = TimeSpan.FromSeconds(leftTime);
        timeText.text = time.ToString(@"mm\:ss");
    }
}
