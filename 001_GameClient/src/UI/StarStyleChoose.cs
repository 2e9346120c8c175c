/*
 * Toggle for one style filter label: it flips its own chosen state before reporting labelIndex to
 * the board, and advances guide 28 when that guide is on step 3, 4 or 5.
 */
using GameClient;
using UnityEngine;

namespace UI
{
    public class StarStyleChoose : MonoBehaviour
    {
        public int labelIndex;
        public GameObject ObjChoose;
        public GameObject ObjNotChoose;

        public bool IsChoose;

        public void OnBtnStyleClick()
        {
            SetChooseState(!IsChoose);
            HomeStarDecorateBoard.Ins.OnBtnOneStyleClick(labelIndex);

            if (Client.Ins.Guide.Guide28.IsActive)
            {
                int step = Client.Ins.Guide.Guide28.Step;
                if (step == 5 || step == 3 || step == 4)
                    Client.Ins.Guide.Guide28.NextGuide();
            }
        }

        public void SetChooseState(bool isChoose)
        {
            IsChoose = isChoose;
            ObjChoose.SetActive(IsChoose);
            ObjNotChoose.SetActive(!IsChoose);
        }
    }
}
