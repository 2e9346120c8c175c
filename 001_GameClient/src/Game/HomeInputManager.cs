/*
 * Hides tip popups when a left mouse click is released anywhere except over a 2D collider on the
 * Cake or Tips layer. Each frame, Update tests the release point and raises
 * HomeModel.EventHideTips only if no such collider is hit.
 */
using GameClient;
using UnityEngine;

namespace Game
{
    public class HomeInputManager : Singleton<HomeInputManager>
    {
        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            if (Input.GetMouseButtonUp(0)) // 左键
            {
                // The mouse position is converted through Camera.main, and every collider at that
                // world point is checked, not just the topmost one.
                Collider2D[] collider2Ds = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                if (collider2Ds.Length > 0)
                {
                    for (int i = 0; i < collider2Ds.Length; i++)
                    {
                        if (collider2Ds[i].gameObject.layer == LayerMask.NameToLayer("Cake"))
                        {
                            return;
                        }
                        else if (collider2Ds[i].gameObject.layer == LayerMask.NameToLayer("Tips"))
                        {
                            return;
                        }
                    }
                }

                // 取消提示UI显示
                HiddenTips();
            }
        }

        /// <summary>
        /// 关闭所有提示
        /// </summary>
        private void HiddenTips()
        {
            HomeModel.EventHideTips.Trigger();
        }
    }
}
