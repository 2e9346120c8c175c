/*
 * Pops up a dialog showing the icon of a newly obtained sweet item, which is passed as the first
 * show argument. Closing plays the popup close effect. Only when that effect finishes does it go
 * back, stop the light effect, play the close sound and advance Guide25 to step 11.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class SweetOpenNewItemDialog : SingleUiBehaviour<SweetOpenNewItemDialog>
    {
        public Transform Main;
        public Image Mask;

        public Image ItemImage;
        private bool isClickClose;
        
        public static void Show(SweetItemData data)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/Activity/InventionActivity/GetSweetDialog", data);
        }
        
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            EffectManager.Ins.PopupDialogShow(Main, Mask);
            SweetItemData data = (SweetItemData)args[0];
            ItemImage.sprite =Utility.Ins.GetSpriteByID(data.Icon);
            // Sizes the image from its sprite, with 300 by 300 as the limit.
            ItemImage.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(ItemImage.sprite, new Vector2(300, 300));
        }
        
        public void ClickClose()
        {
            // Stops repeated taps from starting the close animation and the guide step more than
            // once; the flag is never cleared, so later taps do nothing.
            if (!isClickClose)
            {
                isClickClose = true;
                EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
                    {
                        EffectManager.Ins.StopLightAction();
                        UIMod<ModMenu>.Ins.Back();
                        AudioManager.Ins.CloseDialogAudioClip();
                        Client.Ins.Guide.Guide25.NextGuide(11);
                    }
                );
            }
        }
    }
}
