/*
 * Sets up a pickable merchant prop on a tile: it picks the sprite, sizes the click collider to
 * that sprite, and hides the prop while its cell is under cloud. A click passes the pick to the
 * prop's info object, removes the item from the island's instance list and saves the upload time.
 */
using GameClient;
using UnityEngine;

/// <summary>
/// 随机出现的商人道具  比如金币  钻石
/// </summary>
public class MerchantItem : SubTaskProp
{
    private MerchantPropInfo merchantInfo;
    public BoxCollider2D collider;

    public void Init(MerchantPropInfo info)
    {
        merchantInfo = info;
        tilePos = info.tilePos;
        SubItemData subItemData = Client.Ins.SubItem[info.itemId];
        if (subItemData!=null && subItemData.FakeIconId!=0)
        {
            //如果配置了FakeIconId  优先加载FakeIcon
            icon.sprite = Util.GALTAVIOUtil.Load<Sprite>(subItemData.FakeIconId.ToString(), ".png", 1);
        }
        else
        {
            icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(subItemData.Img);
            
        }
        if (info is ShellPropInfo)
        {
            this.gameObject.name = "Shell" + info.itemId;
        }

        itemId = info.itemId;
        // Collider offset and size follow the chosen sprite's bounds, so the clickable area
        // matches the drawn icon.
        collider.offset = icon.sprite.bounds.center;
        collider.size = icon.sprite.bounds.size;
        //更新物体显示和隐藏
        gameObject.SetActive(!Client.Ins.SubIsland.CellHasCloud(tilePos));
    }

    public override void OnClick()
    {
        base.OnClick();
        merchantInfo.OnPick();
        Client.Ins.SubIsland.merchantItemInstanceList.Remove(this);
        Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
    }
}
