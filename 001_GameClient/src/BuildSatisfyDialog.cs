/*
 * Shows an NPC's satisfaction. Show passes the npc id, and OnUIShow caches that NPC's info,
 * freezes the camera and plays the popup animation. SetData fills the portrait, the name and one
 * SubSatisfactionItem row per satisfy item. RefreshUI reruns only the slider tween, and closing
 * clears the NPC's satisfy bubble once satisfaction reaches 100.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class BuildSatisfyDialog : SingleUiBehaviour<BuildSatisfyDialog>
{
    public GameObject itemPrefab;
    public Transform content;
    public Transform main;
    public Image characterIcon;
    public Image npcSatisIcon;
    public Image mask;
    public Slider satisfactionSlider;
    [NaughtyAttributes.ReorderableList]
    public Sprite[] satisIconSprites;
    public Transform characterIconTr;
    public Text title;
    private int npcId;
    private NpcInfo npcInfo;
    private Tween sliderTween;
    private Sequence characterScaleAni;

    public static void Show(int npcId)
    {
        UIMod<ModMenu>.Ins.Overlay("UI/SubisLand/BuildSatisfyDialog", npcId);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow();
        this.npcId = (int)args[0];
        npcInfo = Client.Ins.SubIsland.GetNpcInfo(npcId);
        Singleton<SubIslandCamera>.Ins.IsCanMove = false;
        Singleton<EffectManager>.Ins.PopupDialogShow(main, mask);

        SetData();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        Singleton<SubIslandCamera>.Ins.IsCanMove = true;

    }

    private void SetData()
    {
        characterIcon.sprite = Client.Ins.SubIsland.GetNpcFullBodyImg(npcId);
        var itemList = Client.Ins.SubBag.GetSatisfyItemList();
        // Sorted by amount, largest first: amounts 3, 10, 5 become 10, 5, 3.
        itemList.Sort((l, r) => { return r.Amount.Value.CompareTo(l.Amount.Value); });
        foreach (var item in itemList)
        {
            var itemGo = Instantiate(itemPrefab, content);
            var satisfyItem = itemGo.GetComponent<SubSatisfactionItem>();
            satisfyItem.SetData(item,npcId);
        }

        title.text = Client.Ins.SubIsland.GetNpcLocalizedName(npcId);
        RefreshUI();
    }

    public void RefreshUI()
    {
        SetSlider();
    }

    private void SetSlider()
    {
        // Nothing changes while satisfaction is zero. Otherwise the slider is raised to at least
        // 0.07 so some fill shows, and the target is satisfaction / 100 capped at 1: 45 gives 0.45
        // and 250 gives 1. Only targets above 0.07 animate, so satisfaction 1 to 7 leaves the
        // slider at 0.07 and the icon unchanged.
        if (npcInfo != null && npcInfo.Satisfaction > 0)
        {
            if (satisfactionSlider.value < 0.07f)
            {
                satisfactionSlider.value = 0.07f;
            }
            var satisValue = Mathf.Min(1f, (float)npcInfo.Satisfaction / 100);
            if (satisValue > 0.07f)
            {
                // Killing the previous tween stops repeated refreshes from fighting over the
                // slider value.
                sliderTween?.Kill();
                sliderTween = DOTween.To(() => satisfactionSlider.value, x => satisfactionSlider.value = x, satisValue, 0.2f);
                sliderTween.onComplete = () =>
                {
                    // Icon 0 is used below 100 and icon 1 at 100 or more, so satisIconSprites
                    // needs two entries.
                    var index = npcInfo.Satisfaction < 100 ? 0 : 1;
                    npcSatisIcon.sprite = satisIconSprites[index];
                };
            }
        }

    }

    public void OnClickClose()
    {
        Singleton<EffectManager>.Ins.PopupDialogClose(main, mask, () =>
        {
            if (npcInfo.Satisfaction >= 100)
            {
                Client.Ins.SubIsland.SubNpcMgr[npcId].ClearBubble(Game.SubNpcBubbleType.satisfy);

            }
            UIMod<ModMenu>.Ins.Back(true);
        });
    }

    public void DoCharacterScale()
    {
        characterScaleAni?.Kill();
        // The negative x keeps the portrait mirrored while it pulses to 1.1 and back over 0.4
        // seconds. Any pulse already running is killed first.
        characterIcon.transform.localScale = new Vector3(-1, 1, 0);
        characterScaleAni = DOTween.Sequence()
            .Append(characterIcon.transform.DOScale(new Vector3(-1.1f, 1.1f, 1.1f), 0.2f))
            .Append(characterIcon.transform.DOScale(new Vector3(-1, 1, 1), 0.2f));
    }


}
