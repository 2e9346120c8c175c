/*
 * Pass-card popup whose confirm action gives up the pass purchase. OnUIShow may receive a reward
 * list, which is stored. Close just goes back one level. Confirm returns to the main dialog group
 * and asks the pass card module to deal with the last pass info, passing false.
 */
using System;
using System.Collections.Generic;
using GameClient;
using Game;
using FX;
using XPlugin.Data.Json;
using XUI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RefuseBuyDialog : SingleUiBehaviour<RefuseBuyDialog>
    {
        public Image Black; //背景图片
        public Transform Root; //弹窗根节点

        private List<int> PassEndRewards = new List<int>();

        // ========== 界面流转方法 ========== //
        public static void Show(List<int> rewardList)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/PassCard/RefuseBuyDialog",rewardList );
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            EffectManager.Ins.PopupDialogShow(Root, Black);

            // The argument is optional; with no args the list keeps its previous value, which
            // starts empty.
            if (args.Length!=0)
            {
                PassEndRewards = (List<int>)args[0];
            }
        }
        
        public void OnClickClose()
        {
          
            // Plain close only pops this overlay.
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                
            });
        }
        
        public void OnClickConfirm()
        {
            
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                // Confirm unwinds to the main dialog group before calling DealLastInfo, whose
                // result callback does nothing.
                UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
                
                Client.Ins.PassCardModule.DealLastInfo(false, (ret) =>
                {
                    
                });
            });
            
        }
        public override void OnUIClose()
        {
            base.OnUIClose();
        }
        
    }
}
