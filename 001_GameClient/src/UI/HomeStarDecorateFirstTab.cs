/*
 * A first-level tab button. A click advances the guide and asks the board to select this tab's
 * index, which the board assigns in OnShow.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HomeStarDecorateFirstTab : MonoBehaviour
    {
        public int tabIndex = 0;
        public DecorateFirstTabType TabType;
        public GameObject BGChoose;
        public GameObject BGNotChoose;
        public Text[] TxtNumLimit;

        public void OnBtnTabClick()
        {
            // Runs on every click, even when the board then ignores a repeat of the current tab.
            GameClient.Client.Ins.Guide.Guide28.NextGuide();
            Debug.Log("选中第" + tabIndex.ToString() + "个页签");
            HomeStarDecorateBoard.Ins.ChooseFirstTab(tabIndex);
        }

        public void SetChooseState(bool isChoose)
        {
            BGChoose.SetActive(isChoose);
            BGNotChoose.SetActive(!isChoose);
        }
    }
}
