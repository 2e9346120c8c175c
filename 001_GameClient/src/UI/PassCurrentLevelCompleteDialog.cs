/*
 * Popup shown when a pass-card level is completed. Show passes the level, award amount and a
 * diamond-or-energy flag through the overlay. OnUIShow reads them back in that order, credits the
 * award through the player module and saves local game data. Closing plays the close animation,
 * goes back, starts the matching fly effect from the shown node and lets the dialog queue show its
 * next entry.
 */
using System;
using GameClient;
using Game;
using FX;
using XUI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PassCurrentLevelCompleteDialog : SingleUiBehaviour<PassCurrentLevelCompleteDialog>
    {
        public Image Black; //背景图片
        public Transform Root; //弹窗根节点
        public Transform Power; //可量节点
        public Transform Diamond; //钻石节点

        public Text Text_Progress;
        public Text Text_PowerAmount;
        public Text Text_DiamondAmount;

        private int currentLevel; //当前完成等级
        private int awardAmount;
        private bool isDiamond;

        // ========== 界面流转方法 ========== //
        public static void Show(int _currentLevel, int _awardAmount, bool _isDiamond)
        {
            // The argument order here must match the casts in OnUIShow: int, int, bool.
            UIMod<ModMenu>.Ins.Overlay("UI/PassCard/PassCurrentLevelCompleteDialog", _currentLevel, _awardAmount,
                _isDiamond);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // A wrong boxed type in any slot makes these casts throw.
            currentLevel = (int)args[0];
            awardAmount = (int)args[1];
            isDiamond = (bool)args[2];
            
            EffectManager.Ins.PopupDialogShow(Root, Black);
            RenovateViewInfo();

            // The award is handed to the player module when the dialog opens; the visual fly
            // happens later in OnClickClose.
            if (isDiamond)
            {
                Client.Ins.Player.AddDiamondFly(awardAmount);
            }
            else
            {
                Client.Ins.Player.AddEnergyFly(awardAmount);
            }

            // 保存数据
            Client.Ins.SaveLocalGameData();
        }
        
        private void RenovateViewInfo()
        { 
            // Progress reads current level over the golden ticket count, e.g. level 3 of 10
            // tickets shows "3/10".
            Text_Progress.text = $"{currentLevel}/{Client.Ins.PassCardModule.CurrentGoldenTicketList.Count}";
            Text_PowerAmount.text = awardAmount.ToString();
            // Both amount texts are filled, and the branch below shows only the node for the award
            // kind.
            Text_DiamondAmount.text = awardAmount.ToString();
            
            Debug.Log(isDiamond+"      isDiamond====");
            if (isDiamond)
            {
                Diamond.gameObject.SetActive(true);
                Power.gameObject.SetActive(false);
            }
            else
            {
                Diamond.gameObject.SetActive(false);
                Power.gameObject.SetActive(true);
            }
            
        }
        
        public void OnClickClose()
        {
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                // Order in the close callback is to leave the overlay first, then fly the award
                // from the matching node, then dequeue the next dialog.
                UIMod<ModMenu>.Ins.Back();
                if (!isDiamond)
                {
                    Client.Ins.Player.EnergyFly(awardAmount, Power);
                }
                else
                {
                    Client.Ins.Player.DiamondFly(awardAmount, Diamond);
                }

                Client.Ins.DialogQueue.TryDequeue();
            });
        }
        public override void OnUIClose()
        {
            base.OnUIClose();
           
        }
    }
}
