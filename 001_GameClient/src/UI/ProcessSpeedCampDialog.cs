/*
 * Adapts the mineral speed-up dialog to a terrain building's processing job, opened with the job's
 * end time and building ID. Buying with diamonds calls FinishProcess with 0 and a rewarded video
 * calls it with 900; both then close the dialog. The video path also increments a counter that
 * limits video speed-ups to 3. InitTimeVideoText chooses between the video and normal layouts
 * based on the diamond cost and that counter.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using XUI;
using Game;
using FX;

namespace UI
{
    public class ProcessSpeedCampDialog : MineralSpeedCampDialog
    {
        private int buildID;

        /// <summary>
        /// Arguments are passed in the order OnUIShow unpacks them: endTime as a long, then buildID
        /// as an int.
        /// </summary>
        public static void Show(long endTime,int buildID)
        {
            UIMod<ModMenu>.Ins.Overlay(new string[]{"UI/ProcessSpeedCampDialog"},endTime,buildID);
        }

        public override void OnUIShow(params object[] args)
        {
            // Camera follow movement is disabled only when no processing dialog is open at show
            // time.
            if (SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins == null) Singleton<SmoothFollow>.Ins.IsCanMove = false;
            Singleton<EffectManager>.Ins.PopupDialogShow (Main, Mask);
            time = (long)args [0];
            buildID = (int)args [1];
            InitSpeedTimes();
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            if (SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins != null) Singleton<SmoothFollow>.Ins.IsCanMove = false;
        }

        public override void ClickBuySpeed()
        {
            // The cost is derived from the remaining time, and FinishProcess and close run only if
            // SpendDiamond succeeds.
            int diamond = SUtility.DiamonedByLeftTime(GetResidueTime());
            if (Client.Ins.Player.SpendDiamond(diamond))
            {
                Client.Ins.TerrainBuilding.FinishProcess(buildID, 0);
                ClickClose();
            }
        }

        public override void VideoToRepair()
        {
            Utility.Ads_ShowVideo(delegate
                {
                    Client.Ins.TerrainBuilding.FinishProcess(buildID, 900);
                    ClickClose();
                    Client.Ins.TerrainBuilding.ProcessSpeedUpADCount++;
                }
            );
        }

        /// <summary>
        /// Any mineral refresh raised by the base dialog simply closes this dialog.
        /// </summary>
        protected override void RefreshMineral()
        {
            ClickClose();
        }

        protected override void InitTimeVideoText(float timeGo)
        {
            // A zero diamond cost shows the normal layout with the update text. Otherwise the
            // video layout appears while fewer than 3 video speed-ups have been used. With timeGo
            // at or below 900, the video button shows the diamond cost; above that, it shows the
            // 15-minute reduction text.
            if (SUtility.DiamonedByLeftTime(GetResidueTime()) == 0)
            {
                Video.SetActive (false);
                Normal.SetActive (true);
                diamondText.text = LocalizedUtil.T("GAME_MINERALSPEEDCAMPDIALOG_UPDATE");
            }
            else
            {
                if (Client.Ins.TerrainBuilding.ProcessSpeedUpADCount < 3)
                {
                    Video.SetActive (true);
                    Normal.SetActive (false);

                    if (timeGo <= 900f)
                    {
                        diamondTextVideo1.text = (SUtility.DiamonedByLeftTime (GetResidueTime ())).ToString ();
                        diamondTextVideo2.text = LocalizedUtil.T ("CommonSpeedUpDialog_Content_Title");
                    }
                    else
                    {
                        diamondTextVideo2.text =  "-"+LocalizedUtil.T ("Remain15Min");
                    }
                }
                else
                {
                    Video.SetActive (false);
                    Normal.SetActive (true);
                }

            }
        }
    }
}
