/*
 * Shows one reward entry. Fresh picks the icon for a charge item type and writes the amount as "X"
 * plus the number. FreshColor greys the background, icon and text together, or restores them.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

public class ChargeItem : MonoBehaviour {
	public Image bg;
	public Image icon;
	public Text amountText;
	public Sprite[] images;
	public Material def;
	public Material grey;

	private const float cItemIconScale = 0.6f;
	public void Fresh(ChargeEnum item, int amount) {
        if (item == ChargeEnum.gold)
        {
			icon.sprite = images[0];
		}
		else if(item == ChargeEnum.diamond)
		{
			icon.sprite = images[1];
		}
		else if(item == ChargeEnum.workerList7)
		{
			icon.sprite = images[2];
		}
        else
        {
			// Any other item type is used as a numeric sprite ID and sized to 0.6 of the sprite's
			// pixel size, so a 100x80 sprite gets a 60x48 rect. The three fixed sprites keep
			// whatever size the rect already has.
			icon.sprite = Singleton<Utility>.Ins.GetSpriteByID((int)item);
			icon.rectTransform.sizeDelta = cItemIconScale * new Vector2(icon.sprite.rect.width, icon.sprite.rect.height);
        }
		amountText.text = "X" + amount.ToString();
    }

	public void FreshColor(ChargeItemType type)
	{
		//按钮变灰
		if (type == ChargeItemType.cannot)
		{
			UGUIGrey.SetGreyMaterail(bg, true);
			UGUIGrey.SetGreyMaterail(icon, true);
			UGUIGrey.SetGreyMaterail(amountText, true);
		}
		else
		{
			UGUIGrey.SetGreyMaterail(bg, false);
			UGUIGrey.SetGreyMaterail(icon, false);
			UGUIGrey.SetGreyMaterail(amountText, false);
		}
	}
}
