/*
 * Checks every frame for a simple tap on a UI element whose parent is this GameObject, and passes
 * it to the MergeGiftPack on the same object.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI;
using Spine.Unity;
using DG.Tweening;
using GameClient;

namespace Game
{
    public class FloatClickCtrl : MonoBehaviour
    {
        private Gesture current;

        private void Update()
        {
            current = EasyTouch.current;
            GameObject tapObject = current.pickedUIElement;

            // Nothing was picked, or the picked element has no parent to compare against.
            if (tapObject == null || tapObject.transform == null || tapObject.transform.parent == null)
            {
                return;
            }
                
            if (current.pickedUIElement.transform.parent.gameObject == this.gameObject && current.type == EasyTouch.EvtType.On_SimpleTap)
            {
                // An error is logged if no MergeGiftPack is attached beside this component.
                MergeGiftPack merGiftPack = this.transform.GetComponent<MergeGiftPack>();

                if (merGiftPack != null) {
                    merGiftPack.OnClick();
                }
                else {
                    Debug.LogError("合并礼包 漂浮控制未绑定成功！！！");
                }
            }
        }
    }
}
