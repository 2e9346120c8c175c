/*
 * Dialog for choosing how many copies of one `DecorateSellInfo` to sell. `OnUIShow` reads the unit
 * price and icon and copies the entry's current `ChooseNum` into a local count. The add and reduce
 * buttons change only that local count, within 0 to `CanSellNum`. Confirm writes the count back
 * through `ChangeChooseNum`, while Close and Cancel discard it. Open and close tweens frame the
 * dialog, and at steps 14, 15 and 16 of tutorial big step 8 the guide is advanced.
 */
using System;
using UnityEngine;
using XUI;
using UnityEngine.UI;
using GameClient;
using FX;
using DG.Tweening;

namespace UI
{
    /// <summary>
    /// 出售数量选择弹窗
    /// </summary>
    public class HomeChangeSellNumDialog : SingleUiBehaviour<HomeChangeSellNumDialog>
    {
        /// <summary>
        /// Bounding box the item icon is scaled into.
        /// </summary>
        public Vector2 ImageMaxSize = new Vector2(500, 250);
        public Image BlackBG;
        public CanvasGroup content;
        /// <summary>
        /// Set by `ShowAnim`; once `CloseAnim` sets it, further close requests are ignored.
        /// </summary>
        private bool isClosed;
        private Sequence anim_Fade;

        public Image Icon;
        public Text txtPrice;
        public Text txtChooseNum;
        /// <summary>
        /// Working copy of the count. It does not affect the `DecorateSellInfo` until Confirm.
        /// </summary>
        int chooseNum;
        int singlePrice;

        public GameObject obj_Reduce;
        public GameObject obj_ReduceGray;
        public GameObject obj_Add;
        public GameObject obj_AddGray;

        //打开调用
        DecorateSellInfo SellInfo;
        public GameObject btn_Confirm;
        public static void Show(DecorateSellInfo SellInfo)
        {
            //加入UI栈
            UIMod<ModMenu>.Ins.Overlay("UI/HomeChangeSellNumDialog", SellInfo);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // `args[0]` must be the `DecorateSellInfo` passed through `Show`.
            SellInfo = (DecorateSellInfo)args[0];
            if (SellInfo.isTrim)
            {
                singlePrice = (int)SellInfo.TrimData.SellPrice;
                Icon.sprite = SellInfo.TrimData.GetResourceSprite(0, false);
            }
            else
            {
                singlePrice = (int)SellInfo.DecorateData.SellPrice;
                Icon.sprite = SellInfo.DecorateData.GetThumbnail();
            }
            Icon.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(Icon.sprite, ImageMaxSize, true);

            // Starting from the stored count lets the player adjust an earlier choice.
            chooseNum = SellInfo.ChooseNum;
            RefreshNumAndPrice();
            RefreshChangeNumButton();

            ShowAnim();

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }

        public void ShowAnim()
        {
            isClosed = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;
            anim_Fade = DOTween.Sequence();
            // Scale goes 0→1.14 (0.3s), then 0.92 (0.12s), 1.04 (0.1s) and 1 (0.08s), 0.6s in all.
            // The content and mask fades run in parallel from time 0 for 0.4s, and the mask ends
            // at alpha 0.6.
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                   .Append(content.transform.DOScale(0.92f, 0.12f))
                   .Append(content.transform.DOScale(1.04f, 0.1f))
                   .Append(content.transform.DOScale(1, 0.08f))
                   .Insert(0, content.DOFade(1, 0.4f))
                   .Insert(0, BlackBG.DOFade(0.6f, 0.4f))
                   .OnComplete(() =>
                   {
                       NextGuide(14);
                   });
        }

        public void CloseAnim(Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;
            // Stops a running open tween so it cannot fight the closing one.
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence();
            // Scale grows to 1.1 over 0.15s, then shrinks to 0 over 0.4s. Both fades start at
            // 0.15s, so the whole close takes 0.55s.
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
            .Append(content.transform.DOScale(0f, 0.4f))
                   .Insert(0.15f, content.DOFade(0, 0.4f))
                   .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                   .OnComplete(() =>
                   {
                       // Order is: leave the UI stack, then the caller's callback, then guide step
                       // 16.
                       UIMod<ModMenu>.Ins.Back();
                       cb?.Invoke();
                       NextGuide(16);
                   });
        }

        public void RefreshNumAndPrice()
        {
            // For example, 2 chosen out of 4 shows "2/4", and the price shows 2 × `singlePrice`.
            txtChooseNum.text = chooseNum.ToString() + "/" + SellInfo.CanSellNum.ToString();
            txtPrice.text = (singlePrice * chooseNum).ToString();
        }

        public void RefreshChangeNumButton()
        {
            if (chooseNum <= 0)
            {
                obj_Reduce.SetActive(false);
                obj_ReduceGray.SetActive(true);
            }
            else
            {
                obj_Reduce.SetActive(true);
                obj_ReduceGray.SetActive(false);
            }

            // When `CanSellNum` is 0, both buttons show their gray versions.
            if (chooseNum >= SellInfo.CanSellNum)
            {
                obj_Add.SetActive(false);
                obj_AddGray.SetActive(true);
            }
            else
            {
                obj_Add.SetActive(true);
                obj_AddGray.SetActive(false);
            }
        }

        public void OnBtnReduceClick()
        {
            // Repeats the button's bound check, so the count cannot leave 0 to `CanSellNum`.
            if (chooseNum <= 0)
            {
                Debug.LogError("数量不足");
                return;
            }
            chooseNum--;
            RefreshNumAndPrice();
            RefreshChangeNumButton();
        }

        public void OnBtnAddClick()
        {
            if (chooseNum >= SellInfo.CanSellNum)
            {
                Debug.LogError("数量超出");
                return;
            }
            chooseNum++;
            RefreshNumAndPrice();
            RefreshChangeNumButton();
            NextGuide(15);
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();
        }

        public void OnBtnCancelClick()
        {
            CloseAnim();
        }

        public void OnBtnConfirmClick()
        {
            // Write-back comes before the close animation.
            SellInfo.ChangeChooseNum(chooseNum);
            HideGuide();
            CloseAnim();
        }

        public void HideGuide()
        {
            // Tip overlays are cleared only while a tutorial is running.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }
                if (Singleton<TipsManager>.Ins)
                {
                    Singleton<TipsManager>.Ins.DespawnUITip();
                }
            }
        }

        public void NextGuide(int step)
        {
            // Advances only when big step 8 is running and its small step equals `step`. It then
            // moves `Guide9` on by one and rechecks it.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8 && Client.Ins.Guide.NowGuidingSmallStep(8) == step)
            {
                Client.Ins.Guide.Guide9.UpStep(1);
                Client.Ins.Guide.Guide9.CheckGuide();
            }
        }
    }
}
