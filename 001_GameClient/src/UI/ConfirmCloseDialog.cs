/*
 * Asks the player to confirm leaving the pass card flow. Cancel pops only this dialog. Confirm
 * returns to the main dialog group and, when opened in the end mode, settles the final claim.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI {
    public class ConfirmCloseDialog : SingleUiBehaviour<ConfirmCloseDialog> {
        public Image Black;
        public Transform Root;
        private bool IsEnd;
        public static void Show(bool isEnd) {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/PassCard/ConfirmCloseDialog" }, new object[] { isEnd });
        }

        public override void OnUIShow(params object[] args) {
            base.OnUIShow(args);
            // Show always supplies this flag, and a missing argument would throw here.
            IsEnd = (bool) args[0];
            EffectManager.Ins.PopupDialogShow(Root, Black);
        }

        public void OnClickClose() {
            
            EffectManager.Ins.PopupDialogClose(Root, Black, () => {
                UIMod<ModMenu>.Ins.Back();
            });
        }
        public void OnClickConfirm() {
            EffectManager.Ins.PopupDialogClose(Root, Black, () => {
                UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
              
                Debug.Log(IsEnd + "    isEnd == ");
                if (IsEnd) {
                    // Settles with DealLastInfo(true) and an empty callback, so this path deducts
                    // no diamonds locally and adds no rewards.
                    Client.Ins.PassCardModule.DealLastInfo(true, (ret) => {
                    });
                }
            });
        }
    }
}
