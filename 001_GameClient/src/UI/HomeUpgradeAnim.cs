/*
 * Passes an OnAnimFinish call on this GameObject through to the assigned HomeUpgradeSuccessBoard.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;

namespace UI
{
    public class HomeUpgradeAnim : MonoBehaviour
    {
        public HomeUpgradeSuccessBoard successDialog;

        public void OnAnimFinish()
        {
            successDialog.OnAnimFinish();
        }
    }
}
