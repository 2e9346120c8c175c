/*
 * Drives one stage tag on the sub-island map. BindData compares the tag's stage index with the
 * player's passed stage and level to choose one of four states, toggles the matching objects and
 * fills in the name and avatar. ClickLandToMap uses that state to either show a tip or open the
 * stage detail dialog. ShowArrow and HideArrow run a bouncing arrow sequence that hides itself
 * when its loops end. ChooseLevelsDialog reads the public state field.
 */
using DG.Tweening;
using GameClient;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{ 
    public class ChooseLevelItems : MonoBehaviour
    {
        public GameObject Locked;
        public GameObject Doing;
        public GameObject Done;
        public Image Avatar;
        public Text Name;
        public GameObject LevelLockObj;
        public Text Text_LevelLock;
        public GameObject Arrow;

        /// <summary>
        /// Read from the client module on every access, keyed by the stage index passed to
        /// BindData.
        /// </summary>
        public Dictionary<int, SubChooseLevelData> subChooseLevelDatas => Client.Ins.SubChooseLevel.SubChooseLevelDatas;

        private int LevelIndex=0;
        /// <summary>
        /// Stays at its previous value, Locked at first, when BindData finds no data for the index.
        /// </summary>
        public State state = State.Locked;

        SubChooseLevelData levelData;

        Vector3 arrowOriginPos;

        public void BindData(int index)
        {
            LevelIndex = index;
            // With no data for the index, nothing here runs: levelData stays null and
            // arrowOriginPos is not recorded.
            if(subChooseLevelDatas.TryGetValue(index,out var data))
            {
                levelData = data;
                // For example, PassedStage 2 gives currentStage 3. Index 4 is Locked, indexes 1
                // and 2 are Unlocked (shown as Done), and index 3 is Doing, or LevelLocked if the
                // player's level is below UnlockLevel.
                var currentStage = Client.Ins.SubPlayer.PassedStage + 1;
                if (index > currentStage)
                {
                    state = State.Locked;
                }
                else if (index < currentStage)
                {
                    state = State.Unlocked;
                }         
                else
                {
                    state = Client.Ins.Player.Me.Level < data.UnlockLevel ? State.LevelLocked : State.Doing;
                }
                Locked.SetActive(state == State.Locked);
                Done.SetActive(state == State.Unlocked);
                LevelLockObj.SetActive(state == State.LevelLocked);
                Doing.SetActive(state == State.Doing);
                Text_LevelLock.text = data.UnlockLevel.ToString();

                // Only completed stages get their head image; other states keep the avatar sprite
                // they already had.
                if (state == State.Unlocked)
                {
                    var id =  data.HeadImg;
                    Avatar.sprite = Utility.Ins.GetSpriteByResourcesID(id);
                }
                var localStrID = data.LevelName;               
                Name.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByIDAll(localStrID,"SubMapName_"));//不支持LocallizeStrByID，没加载完整数据
                // Saved so HideArrow can put the arrow back after the bounce has moved it.
                arrowOriginPos = Arrow.transform.position;
            }
        }

        public void ClickLandToMap()
        {
            Debug.Log(LevelIndex);
            if(state == State.Locked)
            {
                CommonTip.Show(LocalizedUtil.T("SubMap_Unlock"));
                return;
            }
            if (state == ChooseLevelItems.State.LevelLocked)
            {
                // Passes null into the format if BindData never found data for this tag.
                CommonTip.Show(string.Format(LocalizedUtil.T("GAME_DECORATEPOS_ONBTNUNLOCKUNLOCKLEVELCLICK"), levelData?.UnlockLevel));
                return;
            }
            // Even unlocked stages above 3 only show the coming-soon tip.
            if (LevelIndex > 3)  // 暂时硬编码
            {
                CommonTip.Show(LocalizedUtil.T("SubMap_Comingsoon"));
                return;
            }

            SubStageDetailDialog.Show(LevelIndex);
        }

        public void ShowArrow()
        {
            // Returning early keeps repeated calls from starting a second sequence over a running
            // one.
            if (Arrow.activeSelf)
                return;

            Arrow.SetActive(true);
            StartArrowAction(Arrow);
        }

        public void HideArrow()
        {
            Arrow.SetActive(false);
            StopArrowAction();
            Arrow.transform.position = arrowOriginPos;
        }
        public void StartArrowAction(GameObject arrow)
        {
            float y = arrow.transform.localPosition.y;
            // Each loop moves the arrow 30 units down in 0.5 s and back up in 0.5 s. Five loops
            // take about 5 s, and then OnComplete calls HideArrow to hide it and restore its
            // position.
            twe = DOTween.Sequence().Insert(0, arrow.transform.DOLocalMoveY(y - 30, 0.5f)).Insert(0.5f, arrow.transform.DOLocalMoveY(y, 0.5f)).SetLoops(5).OnComplete(HideArrow);
        }

        public void StopArrowAction()
        {
            // twe is null until StartArrowAction has run once.
            twe?.Kill();

        }

        public enum State
        {
            Locked, LevelLocked, Unlocked, Doing
        }

        Sequence twe;
    }
}
