/*
 * Fills one reward cell of the rank-up dialog. By default it shows an item icon looked up by id,
 * with its count. With isAvatar, the icon and count are hidden and the avatar head mapped from
 * itemID is loaded into the avatar image instead.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XPlugin.Update;

public class TreeRankRewardItem : MonoBehaviour
{
    public Image ImgIcon;
    public Text TxtCount;
    public GameObject ObjAvatar;
    public Image ImgAvatar;

    public void Init(int itemID, int count, bool isAvatar = false)
    {
        ObjAvatar.SetActive(false);
        ImgIcon.sprite = Singleton<Utility>.Ins.GetSpriteByID(itemID);
        TxtCount.text = count.ToString();

        if (isAvatar)
        {
            TxtCount.gameObject.SetActive(false);
            ImgIcon.gameObject.SetActive(false);
            ObjAvatar.SetActive(true);
            int head = Client.Ins.Player.GetAvatarHeadByID(itemID);
            Client.Ins.Player.LoadAvatar(ImgAvatar, head);
            TxtCount.text = " 1";
        }
    }
}
