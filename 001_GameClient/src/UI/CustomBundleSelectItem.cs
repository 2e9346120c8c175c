/*
 * Draws one item cell in the selection list and toggles its pick. Each cell takes one of three
 * states from the dialog's working copy and an activity check, and a tap acts on that state:
 * selected cells are removed from the copy, unselected ones are offered to the dialog, and locked
 * ones only show a tip.
 */
using GameClient;
using Spine;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CustomBundleSelectItem : OSA.SimpleCellView
    {
        /// <summary>
        /// Set by UpdateCell and by taps, and read by OnClick to decide what a tap does.
        /// </summary>
        private enum BtnState
        {
            Selected,
            UnSelected,
            Locked
        }

        public Image bg;
        public Image icon;
        public Text amountText;
        public GameObject rightImg;
        public BetterOutline amountOutLine;
        public Color selectedColor;
        public Color unSelectedColor;
        public Color lockedColor;
        public Sprite selectedBg;
        public Sprite unSelectedBg;
        public GameObject lockObj;
        /// <summary>
        /// (item id, amount) pair for this cell, compared by value against the dialog's working
        /// copy.
        /// </summary>
        private (int, int) itemData;
        private BtnState currentState;

        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            // Scroller data entries must be (id, amount) tuples; the unboxing cast throws for
            // anything else.
            itemData = ((int, int))data;
            icon.sprite = Client.Ins.DiscountGift.GetSprite(itemData.Item1);
            amountText.text = "X" + itemData.Item2.ToString();

            // Checks the dialog's working copy, so a cell scrolled back into view keeps its pick.
            // Selected takes priority over locked.
            if (CustomBundleSelectDialog.Ins.tmpSelectedItems.Contains(itemData))
            {
                SetSelected();
                return;
            }     
            // The LoveCoin item is locked while the draw card activity is not open.
            if (itemData.Item1 == (int)DiamondShopType.LoveCoin && !Client.Ins.Activity.IsOpenDrawCard)
            {
                SetLocked();
                return;
            }
            SetUnSelected();
        }      

        /// <summary>
        /// Each state setter writes the background, tick, outline colour, grey material, lock icon
        /// and state, so a reused cell does not keep the previous item's look.
        /// </summary>
        private void SetSelected()
        {
            bg.sprite = selectedBg;
            rightImg.SetActive(true);
            amountOutLine.effectColor = selectedColor;            
            currentState = BtnState.Selected;
            UGUIGrey.SetGreyMaterail(bg, false);
            UGUIGrey.SetGreyMaterail(icon, false);
            lockObj.SetActive(false);
        }

        private void SetUnSelected()
        {
            bg.sprite = unSelectedBg;
            rightImg.SetActive(false);
            amountOutLine.effectColor = unSelectedColor;
            currentState = BtnState.UnSelected;
            UGUIGrey.SetGreyMaterail(bg, false);
            UGUIGrey.SetGreyMaterail(icon, false);
            lockObj.SetActive(false);
        }

        /// <summary>
        /// Greys both background and icon and shows the lock; taps then only show the unlock tip.
        /// </summary>
        public void SetLocked()
        {
            bg.sprite = unSelectedBg;
            UGUIGrey.SetGreyMaterail(bg, true);
            rightImg.SetActive(false);
            amountOutLine.effectColor = lockedColor;
            currentState = BtnState.Locked;
            lockObj.SetActive(true);
            UGUIGrey.SetGreyMaterail(icon, true);
        }

        public void OnClick()
        {
            switch (currentState)
            {
                case BtnState.Selected:
                    OnCancelSelect();
                    break;
                case BtnState.UnSelected:
                    OnSelect();
                    break;
                case BtnState.Locked:
                    CommonTip.Show(LocalizedUtil.T("SelectPackage_Unlock_Tips"));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Marks the cell selected only when the dialog accepts the pick, so a fourth pick leaves
        /// it unchanged.
        /// </summary>
        public void OnSelect()
        {
            CustomBundleSelectDialog.Ins.SelectItem(itemData, success =>
            {
                if (success)
                {
                    SetSelected();
                }
            });
        }

        /// <summary>
        /// The state flips to unselected right after the dialog removes the pick.
        /// </summary>
        public void OnCancelSelect()
        {
            CustomBundleSelectDialog.Ins.CancelSelectItem(itemData);
            SetUnSelected();
        }
    }
}
