/*
 * A Toggle-driven tab: when its toggle turns on, it shows its active node and contents, switches
 * off every other active TabBtn sibling, and raises onActiveChange with the state and customArg.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    [Serializable]
    public class TabBtnEvent : UnityEvent<bool, string>
    {
    }

    public class TabBtn : MonoBehaviour
    {
        private Toggle _toggle;
        public GameObject activeNode;
        public GameObject disactiveNode;
        public TabBtnEvent onActiveChange;
        public string customArg;
        public bool isActived;
        [ReorderableList]
        public GameObject[] contents;

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
        }

        public void SetActive(bool active)
        {
            // Only ever turns the toggle on; a false argument is ignored.
            if (active && _toggle)
            {
                _toggle.isOn = true;
            }
        }

        public void OnToggleOn(bool active)
        {
            // Off events and repeated on events are ignored. A tab is switched off only by another
            // tab's HandleData(false).
            if (active && !isActived)
            {
                HandleData(true);
            }
        }

        private void HandleData(bool active)
        {
            if (activeNode != null)
            {
                activeNode.SetActive(active);
            }
            if (disactiveNode != null)
            {
                disactiveNode.SetActive(!active);
            }
            isActived = active;
            if (active && _toggle)
            {
                Transform parent = _toggle.transform.parent;
                int count = parent.childCount;
                for (int i = 0; i < count; i++)
                {
                    Transform child = parent.GetChild(i);
                    TabBtn tab = child.GetComponent<TabBtn>();
                    // Only siblings that are active in the hierarchy are switched off; hidden tabs
                    // keep their state.
                    if (child.gameObject.activeInHierarchy && tab && tab != this)
                    {
                        tab.HandleData(false);
                    }
                }
            }
            foreach (GameObject content in contents)
            {
                content.SetActive(active);
            }
            // Raised for both on and off, and the siblings' off events fire before this tab's on
            // event.
            onActiveChange.Invoke(active, customArg);
        }
    }
}
