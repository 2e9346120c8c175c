/*
 * The floating copy of an item that follows the pointer during a bag drag. MoveStart makes it
 * visible through its CanvasGroup and places it under the pointer. MoveTo converts each screen
 * position into a world point on its RectTransform's plane. MoveEnd hides it and forgets the item.
 * SetData assigns the item and loads its icon.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class SweetBagItemUI : MonoBehaviour
    {
        public Image Icon;
        private SweetBagInfo _info;
        public SweetBagInfo Info
        {
            get
            {
                return _info;
            }
        }

        private RectTransform _rect;
        private CanvasGroup _group;

        /// <summary>
        /// True when no item is held or the item's Gird is negative. For example, Gird -1 gives
        /// true and Gird 0 gives false.
        /// </summary>
        public bool StartLeft()
        {
            return _info == null || _info.Gird < 0;
        }

        private void Start()
        {
            _rect = GetComponent<RectTransform>();
        }

        public void SetData(SweetBagInfo data)
        {
            _info = data;
            Debug.LogError(string.Format("isleft {0}", StartLeft()));
            if (_info != null)
            {
                _info.Data.LoadIcon(Icon);
            }
        }

        /// <summary>
        /// The CanvasGroup is fetched on the first MoveStart. MoveEnd uses it without fetching it,
        /// so MoveStart must run first.
        /// </summary>
        public void MoveStart(PointerEventData eventData)
        {
            if (_group == null)
            {
                _group = GetComponent<CanvasGroup>();
            }
            _group.alpha = 1;
            MoveTo(eventData);
        }

        public void MoveTo(PointerEventData eventData)
        {
            if (Info == null)
            {
                return;
            }
            Debug.Log("我正在移动");
            Vector3 resultPos;
            // Uses the camera that saw the press to project the pointer onto this rect's plane.
            // MoveTo does nothing while Info is null.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out resultPos);
            transform.position = resultPos;
        }

        public void MoveEnd(PointerEventData eventData)
        {
            _group.alpha = 0;
            _info = null;
        }
    }
}
