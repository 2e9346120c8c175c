/*
 * Debug OnGUI buttons that spawn prefab1 into ins, return ins to the pool, or destroy it.
 */
using System;

using UnityEngine;

namespace XUI
{
    public class UIPoolTest : MonoBehaviour
    {
        public UIPool pool;
        public GameObject prefab1;
        public GameObject ins;

        private void OnGUI()
        {
            LayoutButton("ins", () => { ins = pool.Spawn(prefab1); });

            // ins keeps its reference after a despawn, so a second press is ignored by the pool.
            LayoutButton("despawn", () => { pool.Despawn(ins, false); });

            LayoutButton("destroy", () => { pool.Despawn(ins, true); });
        }

        public void LayoutButton(string text, Action onClick)
        {
            if (GUILayout.Button(text))
            {
                onClick();
            }
        }
    }
}
