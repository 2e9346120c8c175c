/*
 * A second-level label button. Its labelIndex comes from the board's array order, and a click
 * selects it, refilling the decoration list unless it is already current.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HomeStarDecorateSecondLabel : MonoBehaviour
    {
        public int labelIndex = 0;
        public DecorateSecondLabelType TabType;
        public GameObject BGChoose;
        public GameObject BGNotChoose;

        public void OnBtnLabelClick()
        {
            HomeStarDecorateBoard.Ins.ChooseSecondLabel(labelIndex);
        }

        public void SetChooseState(bool isChoose)
        {
            BGChoose.SetActive(isChoose);
            BGNotChoose.SetActive(!isChoose);
        }
    }
}
