/*
 * Tab button whose selected and unselected visuals RefreshState switches as opposites. Both labels
 * get the same name, so switching state never changes the text. IsSelect reports the last state
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class IntroTabBtn : MonoBehaviour
    {
        public GameObject ObjSelect;
        public GameObject ObjUnSelect;
        public Text TxtSelect;
        public Text TxtUnSelect;
        public Button BtnCtrl;
        private bool _isSelect;
        public bool IsSelect => _isSelect;

        public void Init(string name)
        {
            TxtSelect.text = name;
            TxtUnSelect.text = name;
        }

        public void RefreshState(bool isSelect)
        {
            _isSelect = isSelect;
            ObjSelect.SetActive(isSelect);
            ObjUnSelect.SetActive(!isSelect);
        }

        public void Select()
        {
            RefreshState(true);
        }

        public void CanCelSelect()
        {
            RefreshState(false);
        }
    }
}
