/*
 * Fills one reward icon from either a sub-island item amount, whose sprite comes from its data's
 * image, or an (itemId, count) tuple, whose sprite is looked up by id. Both overloads set the
 * count text, its visibility and the new-get badge.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Localization;

public class SubItemIcon : MonoBehaviour
{
    public Text CountText;
    public Image Icon;
    public GameObject firstGetIcon;

    public void SetData(SubItemAmount item, bool newGet = false,bool showCountText = true)
    {
        Icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(item.Data.Img);
        CountText.text = item.Amount.ToString();
        CountText.gameObject.SetActive(showCountText);
        firstGetIcon.SetActive(newGet);
    }

    public void SetData((int itemId, int count) item, bool newGet = false, bool showCountText = true)
    {
        Icon.sprite = Utility.Ins.GetSpriteByID(item.itemId);
        CountText.text = item.count.ToString();
        CountText.gameObject.SetActive(showCountText);
        firstGetIcon.SetActive(newGet);
    }

}
