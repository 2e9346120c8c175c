/*
 * Lets the player choose up to three bundle items from a scrolling list, working on a copy of the
 * module's selection. Cells call SelectItem and CancelSelectItem to change the copy, and the
 * confirm button is enabled only at exactly three. Confirming writes the copy back to the module;
 * both close paths raise the refresh event so the bundle dialog redraws its slots.
 */
using OSA;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

namespace UI
{
    public class CustomBundleSelectDialog : SingleUiBehaviour<CustomBundleSelectDialog>
    {
        public Image mask;
        public Transform main;
        public SimpleScroller scroller;
        public Text confirmBtnText;
        public Image confirmBtnImg;
        public Button confirmBtn;
        private CustomBundleModule module => GameClient.Client.Ins.CustomBundle;
        /// <summary>
        /// Working copy read by each cell to draw its state; only confirm commits it to the module.
        /// </summary>
        public List<(int, int)> tmpSelectedItems = new();

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/CustomBundle/CustomBundleSelectDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            Singleton<FX.EffectManager>.Ins.PopupDialogShow(main, mask);

            SetData();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        private void SetData()
        {
            // Copies the module's current picks so cells open already selected.
            tmpSelectedItems.AddRange(module.SelectedItems);
            scroller.SetDatas(module.GetSelectableItems());
            RefreshConfirmBtn();
        }

        /// <summary>
        /// Rejects the pick through the callback once three are held, so the cell stays unselected;
        /// on success the button updates before the callback runs.
        /// </summary>
        public void SelectItem((int id, int amount) item, Action<bool> cb)
        {
            if (tmpSelectedItems.Count >= 3)
            {
                cb.Invoke(false);
                return;
            }
            tmpSelectedItems.Add(new(item.id, item.amount));
            RefreshConfirmBtn();
            cb.Invoke(true);
        }

        public void CancelSelectItem((int id, int amount) item)
        {
            // Removes the first equal tuple, compared by id and amount.
            tmpSelectedItems.Remove(item);
            RefreshConfirmBtn();
        }

        private void RefreshConfirmBtn()
        {
            // Shows the count against the fixed limit, such as (2/3), and greys the button until
            // three are picked.
            confirmBtnText.text = LocalizedUtil.T("HomeDecoratePosUnlockDialog_Content_Title") + string.Format("({0}/{1})", tmpSelectedItems.Count, 3);
            bool canConfirm = tmpSelectedItems.Count == 3;
            confirmBtn.interactable = canConfirm;
            UGUIGrey.SetGreyMaterail(confirmBtnImg, !canConfirm);
            UGUIGrey.SetGreyMaterail(confirmBtnText, !canConfirm);
        }

        public void OnClickConfirm()
        {
            CloseDialog(true);
        }

        public void OnClickClose()
        {
            CloseDialog(false);
        }

        private void CloseDialog(bool confirm)
        {
            if (confirm)
            {
                module.SelectItem(tmpSelectedItems);
            }
            // Raised on cancel too, so the bundle dialog redraws from the module even when nothing
            // was committed.
            CustomBundleModule.EventRefreshSelectItems.Trigger();
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(main, mask, () =>
            {
                UIMod<ModMenu>.Ins.Back();
            });
        }
    }
}
