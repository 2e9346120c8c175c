/*
 * Shows one guide item. SetSprite sets its icon from the item table's image for an id, ResetUI and
 * ShowFx turn the effect object on, and HideFx turns it off.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

public class FakePackageItemForGuide : MonoBehaviour
{
    public GameObject fx;
    public UIDrag uiDrag;
    public Image icon;

    public void SetSprite(int itemId)
    {
        icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(Client.Ins.SubItem[itemId].Img);
    }

    public void ResetUI()
    {
        ShowFx();
    }

    public void ShowFx()
    {
        fx.SetActive(true);
    }

    public void HideFx()
    {
        fx.SetActive(false);
    }

}
