/*
 * Grid cell for one VIP attribute. It shows a background on even rows only, the localized name, a
 * signed value and a new marker. It fades in with a stagger by index when it is a level-up item or
 * when the VIP dialog allows fading.
 */
using DG.Tweening;
using GameClient;
using OSA;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class VIPAttributeItem : SimpleCellView
{
    public Image bg;
    public Text nameLabel;
    public Text valueLabel;
    public GameObject newIcon;
    public CanvasGroup canvasGroup;

    public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
    {
        base.UpdateCell(holder, data);
        VipAttributeStruct itemInfo = (VipAttributeStruct)data;
        bg.enabled = itemInfo.index % 2 == 0;
        nameLabel.text = LocalizedUtil.T(itemInfo.name);
        string symbol = itemInfo.showAdd ? "+" : "-";
        // Percent values are scaled by 100, so 0.15 shows as 15%. Other values are rounded up, so
        // 2.3 shows as 3, with "-" in front when showAdd is false.
        string value = itemInfo.showPercent ? $"{itemInfo.value * 100f}%" : Mathf.CeilToInt(itemInfo.value).ToString();
        valueLabel.text = symbol + value;
        newIcon.SetActive(itemInfo.isNew);

        // Because of short-circuiting, the VIP dialog instance is read only for cells that are not
        // level-up items.
        if(this is VIPLvUpAttributeItem || XUI.SingleUiBehaviour<VIPDialog>.Ins.attributeCanFade)
        {
            StartCoroutine( FadeIn(itemInfo.index * 0.05f));
        }
    }

    /// <summary>
    /// The delay grows with the index: at 0.05 seconds per row, the cell at index 4 waits 0.2
    /// seconds, then fades in over 0.05 seconds.
    /// </summary>
    private IEnumerator FadeIn(float time)
    {
        canvasGroup.alpha = 0;
        yield return new WaitForSeconds(time);
        canvasGroup.DOFade(1, 0.05f);
    }
}
