/*
 * Lets a material icon be dragged: it follows the pointer in world space, while a 2D trigger
 * tracks whether it overlaps an object named Content. Dropping it there adds ItemID to the
 * processing dialog's storehouse. The icon returns to its local origin on every drop, enable and
 * disable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GameClient;
using XUI;

namespace UI
{
    public class TerrainBuildingDragIcon : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform _rect;
        [HideInInspector]
        public int ItemID;

        private bool isEnter;
        private void Awake()
        {
            _rect = transform.rectTransform();
        }
        private void OnEnable()
        {
            transform.localPosition = Vector3.zero;
            isEnter = false;
        }

        private void OnDisable()
        {
            transform.localPosition = Vector3.zero;
            isEnter = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            Vector3 worldPoint;
            // Projects the screen point onto the icon's rect plane using the press camera, so the
            // icon stays under the pointer.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out worldPoint);
            transform.position = worldPoint;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 worldPoint;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out worldPoint);
            transform.position = worldPoint;

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            transform.localPosition = Vector3.zero;
            if (isEnter)
            {
                SingleUiBehaviour<TerrainBuildingProcessingDialog>.Ins.StorehouseContent.AddMaterial(ItemID);
            }
            isEnter = false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only an object named exactly Content counts as the drop target.
            if (other.gameObject.name != "Content") return;
            isEnter = true;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.name != "Content") return;
            isEnter = false;
        }
    }
}
