/*
 * Two shop widgets. ChargeItem2 picks a sprite from images by ChargeEnum, sizes the icon to that
 * sprite, and shows the amount as "X" plus the number. StopBuyAward shows one reward of a pack.
 * Fresh stores the slot index and amount. Fresh2 sets the claim state and shows either the
 * highlight or the claimed mask. A tap claims the reward through the shop only while the state is
 * can.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商店第二个页面 增加道具区域 并且商品名字是左边
/// </summary>
public class ChargeItem2 : MonoBehaviour
{
    public Image icon;
    /// <summary>
    /// Slots are read by position: 0 gold, 1 diamond, 2 boxchipAdornmentNormal2, 3 magicCrystal2.
    /// </summary>
    public Sprite[] images;
    public Text amountText;

    public void Fresh(ChargeEnum item, int amount)
    {
        Sprite sp = null;

        if (item == ChargeEnum.gold)
        {
            sp = images[0];
        }
        else if (item == ChargeEnum.diamond)
        {
            sp = images[1];
        }
        else if(item == ChargeEnum.boxchipAdornmentNormal2)
        {
            sp = images[2];
        }
        else if(item == ChargeEnum.magicCrystal2)
        {
            sp = images[3];
        }
        
        icon.sprite = sp;
        // The icon takes the sprite's own pixel size, so a 64x48 sprite gives a 64x48 rect.
        icon.rectTransform.sizeDelta = new Vector2(sp.rect.width * 1f, sp.rect.height * 1f);
        amountText.text = "X" + amount.ToString();
    }
}

/// <summary>
/// 停售礼包里面的获得物显示
/// </summary>
public class StopBuyAward : MonoBehaviour
{
    public Image bg2;
    public Text amountText;
    public GameObject mask;

    private int _index;
    private int _amount;
    
    /// <summary>
    /// Starts as cannot, so a tap before Fresh2 is called does nothing.
    /// </summary>
    private ChargeItemType _nowState = ChargeItemType.cannot;
    
    public void Fresh(int index, int amount)
    {
        _index = index;
        _amount = amount;
        amountText.text = "X" + amount.ToString();
    }

    public void Fresh2(ChargeItemType type)
    {
        _nowState = type;
        bg2.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);

        if (type == ChargeItemType.can)
        {
            bg2.gameObject.SetActive(true);
        }
        else if (type == ChargeItemType.haveGet)
        {
            mask.gameObject.SetActive(true);
        }
    }

    public void OnTouchGetAward()
    {
        if (_nowState == ChargeItemType.can)
        {
            Client.Ins.Shop.GetStopBuyChargeExtra(_index, _amount, this.gameObject.transform);
            // The slot is marked claimed right after the request, so a second tap fails the can
            // check.
            Fresh2(ChargeItemType.haveGet);
            // Only indices 0 to 2 trigger a stat event, each its own; any other index triggers
            // none.
            if (_index == 0)
                StatEvent.Limited_Edition_Pack_Reward_1.Trigger();
            else if (_index == 1)
                StatEvent.Limited_Edition_Pack_Reward_2.Trigger();
            else if (_index == 2)
                StatEvent.Limited_Edition_Pack_Reward_3.Trigger();
        }
    }
}
