/*
 * One cell of the home decoration selling board, bound to a DecorateSellInfo that holds either
 * trim data or decoration data. InitialData fills in the price, icon, chosen count and stock text.
 * It then takes one background and one text colour from the board singleton: gray when nothing can
 * be sold, otherwise VIP, then rare, then normal. Clicking the cell opens the sell-count dialog
 * unless the sellable count is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using UI;

public class DecorateSellItem : MonoBehaviour
{
    public Vector2 ItemImageMaxSize = new Vector2(240, 200);//图片显示限制
    public Image BGNormal;
    public Image BGRare;
    public Image BGVIP;
    public Image BGGray;
    public Image Icon;
    public GameObject Obj_Choose;
    public Text txt_ChooseNum;
    public Image Img_Price;
    public Text txt_Price;
    public Text txt_BagNum;

    public DecorateSellInfo SellInfo;
    /// <summary>
    /// Records which material Icon has now, so SetGrayState can skip a swap that changes nothing;
    /// it starts false, matching an icon with the default material.
    /// </summary>
    private bool isItemGray=false;

    public void InitialData(DecorateSellInfo info)
    {
        SellInfo = info;

        // isTrim decides which data object is read here and in the VIP and rare tests below; the
        // other object is not touched.
        if (SellInfo.isTrim)
        {
            txt_Price.text = SellInfo.TrimData.SellPrice.ToString();
            Icon.sprite = SellInfo.TrimData.GetResourceSprite(0, false, "UI");
        }
        else
        {
            txt_Price.text = SellInfo.DecorateData.SellPrice.ToString();
            Icon.sprite = SellInfo.DecorateData.GetThumbnail();
        }
        // Fits the icon within ItemImageMaxSize, which is 240 by 200 unless set otherwise in the
        // inspector.
        Icon.GetComponent<RectTransform>().sizeDelta = UI.ImageScaleHelper.GetImageSizeWithLimit(Icon.sprite, ItemImageMaxSize, true);

        Obj_Choose.SetActive(SellInfo.ChooseNum > 0);
        txt_ChooseNum.text = SellInfo.ChooseNum.ToString();
        // Shown as sellable over total in the bag, for example "3/5".
        txt_BagNum.text = SellInfo.CanSellNum + "/" + SellInfo.GetBagTotalNum();

        if (SellInfo.CanSellNum <= 0)
        {
            BGNormal.gameObject.SetActive(false);
            BGRare.gameObject.SetActive(false);
            BGVIP.gameObject.SetActive(false);
            BGGray.gameObject.SetActive(true);

            Img_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_Gray;
            txt_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_Gray;
            txt_BagNum.color = HomeDecorateSellBoard.Ins.ItemTextColor_Gray;

            SetGrayState(true);
        }
        else
        {
            // VIP is tested before rare, so an item with IsVIP above 0 and BelongsBox equal to 1
            // gets the VIP background and colours.
            if (SellInfo.isTrim ? SellInfo.TrimData.IsVIP > 0 : SellInfo.DecorateData.IsVIP > 0)
            {
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(true);

                Img_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_VIP;
                txt_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_VIP;
                txt_BagNum.color = HomeDecorateSellBoard.Ins.ItemTextColor_VIP;
            }
            else if (SellInfo.isTrim ? SellInfo.TrimData.BelongsBox == 1 : SellInfo.DecorateData.BelongsBox == 1)
            {
                BGNormal.gameObject.SetActive(false);
                BGRare.gameObject.SetActive(true);
                BGVIP.gameObject.SetActive(false);

                Img_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_Rare;
                txt_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_Rare;
                txt_BagNum.color = HomeDecorateSellBoard.Ins.ItemTextColor_Rare;
            }
            else
            {
                BGNormal.gameObject.SetActive(true);
                BGRare.gameObject.SetActive(false);
                BGVIP.gameObject.SetActive(false);

                Img_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_Normal;
                txt_Price.color = HomeDecorateSellBoard.Ins.ItemTextColor_Normal;
                txt_BagNum.color = HomeDecorateSellBoard.Ins.ItemTextColor_Normal;
            }
            // Turns off the gray background in case an earlier InitialData call on this cell had
            // shown it.
            BGGray.gameObject.SetActive(false);
            SetGrayState(false);
        }
    }

    public void SetGrayState(bool isGray)
    {
        if (isItemGray == isGray)
        {
            return;
        }
        isItemGray = isGray;
        
        Material grayMat = isGray ? HomeDecorateSellBoard.Ins.MaterialGray : HomeDecorateSellBoard.Ins.MaterialDefault;
        Icon.material = grayMat;
    }

    public void OnBtnItemClick()
    {
        // An item with no sellable units shows a tip instead of opening the count dialog.
        if (SellInfo.CanSellNum == 0)
        {
            global::CommonTip.Show(LocalizedUtil.T("CommonTip_DecorateCantSell"));
            return;
        }

        HomeGuiding();
        HomeChangeSellNumDialog.Show(SellInfo);
    }

    /// <summary>
    /// 家园的引导
    /// </summary>
    private void HomeGuiding()
    {
        // Only during guide big step 8 does clicking an item dismiss the guide's black mask and
        // tip; each singleton is tested through its Unity bool conversion before use.
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
        {
            if ((bool)BlackTipMask.Ins)
            {
                BlackTipMask.Ins.CloseDialog();
            }
            if ((bool)Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
        }
    }
}
