/*
 * Mirrors a Toggle's state onto two optional GameObjects: on each value change, onNode is shown
 * when the toggle is on and offNode when it is off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalbeFen
{
    public class YToggleSet : MonoBehaviour
    {
        public GameObject onNode;
        public GameObject offNode;

        private Toggle _toggle;

        void Awake()
        {
            // Requires a Toggle on the same GameObject; without one the next line throws.
            _toggle = GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(OnValueChange);
        }

        void OnValueChange(bool value)
        {
            Refresh();
        }

        void Refresh()
        {
            if (onNode != null) { onNode.SetActive(_toggle.isOn); }
            if (offNode != null) { offNode.SetActive(!_toggle.isOn); }
        }
    }
}
