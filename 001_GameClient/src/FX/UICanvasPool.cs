using System.Collections.Generic;
using UnityEngine;
using XUI;

namespace FX
{
    /// <summary>
    /// A pool of UI effect objects under their own canvas (PoolCanvas, whose sorting order the
    /// effects raise above dialogs). Spawn reuses a hidden instance of the prefab or makes one
    /// under this object; Despawn hides it again, or destroys it. itemImg and TaskTip are the
    /// flying item image and the task tip that live in this canvas.
    /// </summary>
    public class UICanvasPool : MonoBehaviour
    {
        public Canvas PoolCanvas;
        public GameObject itemImg;
        public GameObject TaskTip;

        private readonly Dictionary<GameObject, UIPoolObjList> prefabToList = new Dictionary<GameObject, UIPoolObjList>();
        private readonly Dictionary<GameObject, UIPoolObjList> insToList = new Dictionary<GameObject, UIPoolObjList>();

        private void Awake()
        {
            if (PoolCanvas == null)
                PoolCanvas = GetComponent<Canvas>();
        }

        public GameObject Spawn(GameObject prefab)
        {
            if (!prefabToList.TryGetValue(prefab, out var list))
            {
                list = new UIPoolObjList();
                prefabToList.Add(prefab, list);
            }
            GameObject ins = list.Spawn(prefab, transform);
            insToList[ins] = list;
            ins.SetActive(true);
            return ins;
        }

        public void Despawn(GameObject ins, bool destroy)
        {
            if (ins == null || !insToList.TryGetValue(ins, out var list))
                return;
            list.Despawn(ins, destroy);
            insToList.Remove(ins);
            if (destroy)
            {
                Destroy(ins);
            }
            else
            {
                ins.SetActive(false);
                ins.transform.SetParent(transform);
            }
        }
    }
}
