/*
 * Fills one reward slot in the floater star dialog with an item's icon, name, amount and chance.
 * The chance is taken from the slot's weight and the total weight held by the open
 * FloaterOptionalStarDialog. That total must be set before BindData runs.
 */
using FX;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class FloaterOptionalRewardItem : MonoBehaviour
{
    public Image Icon;
    public Text Name;
    public Text Amount;
    public Text Rate;

    [Header("按钮")]
    public Button Btn;
    public Text LookAds;
    public Image Img_Button;
    public Image Img_Ads;

    public Material Gray;
    private Color _grayColor = new Color(106/255f, 106/255f, 106/255f);

    private int _amount;
    private int _weight;

    private MergeForestItemData mergeForestItem;
    
    public void BindData(MergeForestItemData data,FlotageData flotageData)
    {
        mergeForestItem=data;
        _amount = flotageData.FlotageAmount;
        _weight = flotageData.Weight;
        InitData();
    }

    public void InitData()
    {
        Icon.sprite = Utility.Ins.GetSpriteByID(mergeForestItem.id);
        Name.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(mergeForestItem.id));
        Amount.text = string.Format("X{0}", _amount);

        // The chance is this weight as a percentage of the total. For example, weights 50, 30 and
        // 20 give 30 / 100 × 100 = 30.0% for the second slot.
        float w = _weight*1.0f / FloaterOptionalStarDialog.Ins.GetTotalWeight()*100;
        Rate.text = w.ToString("F1")+"%";
    }
}
