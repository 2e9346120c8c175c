/*
 * Reuses GuideTalkTip's display with its own prefab; its Show always opens a new overlay, and
 * OnUIShow runs the base setup and then a coroutine that waits one frame.
 */
using System.Collections;

namespace GameClient
{
    public class SweetFailTip : GuideTalkTip
    {


        public static new void Show(int tipStep)
        {
               UI.ModMenu.Ins.Overlay(new string[] { "UI/Guide/SweetFailTip" }, new object[] { tipStep });       
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            StartCoroutine("ResizeCoroutine");
        }

        IEnumerator ResizeCoroutine()
        {
            yield return null;
        }

    }

}
