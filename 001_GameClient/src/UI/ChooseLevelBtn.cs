/*
 * Shows a new-marker on the level-select button when a passed stage unlocks a further one,
 * listening to OnPassStage only while enabled. Clicking clears the marker and opens the level
 * dialog.
 */
using GameClient;
using UnityEngine;
using XUI;

namespace UI
{
    public class ChooseLevelBtn : MonoBehaviour
    {
        public GameObject newIconObj;

        void OnEnable()
        {
            SubIslandModule.OnPassStage.Register(RefreshNewIcon);
        }
        
        void OnDisable()
        {
            SubIslandModule.OnPassStage.Remove(RefreshNewIcon);
        }

        /// <summary>
        /// 若存在新的进度则显示new图标
        /// </summary>
        void RefreshNewIcon(ClientEvent e,params object[] args)
        {
            // args[0] is the passed stage as an int; passing stage 3 with currentOpenStage 4 shows
            // the marker.
            if ((int) args[0] + 1 <= Client.Ins.SubIsland.currentOpenStage)
                newIconObj.SetActive(true);
        }
        

        public void OnClick()
        {
            newIconObj.SetActive(false);
            ChooseLevelsDialog.Show();
        }
    }
}
