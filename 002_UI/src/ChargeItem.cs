/*
 * Shows one charge entry as an icon plus an "X" count, and can grey the entry out once it is
 * bought. Three charge kinds use the icons in the images array; any other value is treated as an
 * item ID whose sprite is looked up and resized.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

public class ChargeItem : MonoBehaviour
{
    public Image bg;
    public Image icon;
    public Text amountText;

    public Sprite[] images;

    public Material def;
    public Material grey;
    const float cItemIconScale = 0.6f;

    /// <summary>
    /// The icon is chosen by enum value: charge_energy, charge_free_auto and charge_manual take
    /// images[0], images[1] and images[2], so the array needs at least three sprites.
    /// </summary>
    public void Fresh(ChargeEnum item, int amount)
    {
        switch (item)
        {
            case ChargeEnum.charge_energy:
                icon.sprite = images[0];
                break;
            case ChargeEnum.charge_free_auto:
                icon.sprite = images[1];
                break;
            case ChargeEnum.charge_manual:
                icon.sprite = images[2];
                break;
            default:
                icon.sprite = Utility.Ins.GetSpriteByID((int)item);
                // Looked-up sprites are sized to 0.6 of their pixel rect, so a 100x80 sprite gets
                // a 60x48 sizeDelta.
                icon.rectTransform.sizeDelta = cItemIconScale * new Vector2(icon.sprite.rect.width, icon.sprite.rect.height);
                break;
        }

        amountText.text = "X" + amount.ToString();
    }

    /// <summary>
    /// Only Bought turns grey on for the background, icon and text; every other type turns it off
    /// for all three.
    /// </summary>
    public void FreshColor(ChargeItemType type)
    {
        if (type == ChargeItemType.Bought)
        {
            UGUIGrey.SetGreyMaterail(bg, true, null);
            UGUIGrey.SetGreyMaterail(icon, true, null);
            UGUIGrey.SetGreyMaterail(amountText, true, null);
        }
        else
        {
            UGUIGrey.SetGreyMaterail(bg, false, null);
            UGUIGrey.SetGreyMaterail(icon, false, null);
            UGUIGrey.SetGreyMaterail(amountText, false, null);
        }
    }
}
