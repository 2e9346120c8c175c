/*
 * Picks a drag's axis from its first movement and forwards the drag to a component on the object
 * set for that axis. Begin-drag records the start point. The first moving drag call fixes the
 * axis, finds a target handler and replays the initialize and begin events to it. Later drag calls
 * are forwarded, and end-drag forwards, then resets the axis and drops the handler.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// 用于在拖动ScrollView时,水平方向拖动之后不停止
    /// </summary>
	public class DragDispatch : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IInitializePotentialDragHandler
	{
        [Tooltip("水平拖拽时响应的游戏物体")]
        public GameObject HDragGo;
        [Tooltip("垂直拖拽时响应的游戏物体")]
        public GameObject VDragGo;
		/// <summary>
		/// None until the first moving drag call of a gesture, then HDrag or VDrag until OnEndDrag
		/// resets it.
		/// </summary>
		private DragDispatchType curDragType;
		/// <summary>
		/// Holds the forwarded-to handlers; while they are null, each of its calls does nothing.
		/// </summary>
		private DragDispatchHandler curDragHandler = new DragDispatchHandler();
		private MonoBehaviour HDragComp;
		private MonoBehaviour VDragComp;
		private Vector2 startPos;

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
			
		}

		public void OnBeginDrag(PointerEventData eventData)
        {
            startPos = eventData.position;
		}

		public void OnDrag(PointerEventData eventData)
        {
			var curPos = eventData.position;
			var dragDis = new Vector2(curPos.x - startPos.x, curPos.y - startPos.y);

            switch (curDragType)
			{
				case DragDispatchType.None:
					// A drag call with no offset yet cannot pick an axis, so it waits for
					// movement.
					if(dragDis.y == 0 && dragDis.x == 0)
                    {
						return;
                    }
					// The larger offset picks the axis and a tie goes vertical: an offset of (30,
					// -10) gives HDrag, while (10, 10) gives VDrag.
					curDragType = (Math.Abs(dragDis.x) > Math.Abs(dragDis.y)) ? DragDispatchType.HDrag : DragDispatchType.VDrag;
					FindAndStoreNestedComp();
					// The target never received this gesture's start, so the initialize and begin
					// events are replayed to it before the first forwarded drag.
					curDragHandler.OnInitializePotentialDrag(eventData);
					curDragHandler.OnBeginDrag(eventData);
					break;
				default:break;
			}

			curDragHandler.OnDrag(eventData);

			// Applies only when the chosen axis points at another object and the other axis points
			// at this one.
			var doDispatch = (curDragType == DragDispatchType.HDrag && HDragGo != gameObject && VDragGo == gameObject)
							|| (curDragType == DragDispatchType.VDrag && VDragGo != gameObject && HDragGo == gameObject);

            if (doDispatch)
            {
                // Handlers that read this event afterwards see the start position, so they get no
                // movement.
                eventData.position = startPos;
            }
        }


		public void OnEndDrag(PointerEventData eventData)
        {
			// End is forwarded before the reset, so the next gesture picks its axis afresh.
			curDragHandler.OnEndDrag(eventData);
			curDragType = DragDispatchType.None;
			curDragHandler.ClearHandler();
		}

		public void FindAndStoreNestedComp()
		{
			curDragHandler.ClearHandler();

			if(curDragType == DragDispatchType.None)
            {
				return;
            }

            var targetGo = curDragType == DragDispatchType.HDrag ? HDragGo : VDragGo;

			// Takes the first component, other than this one, that implements all four drag
			// interfaces; partial matches are cleared and the search goes on, and if none
			// qualifies the handler stays empty.
			if(targetGo && curDragHandler.initializePotentialDragHandler == null)
			{
				var targetComps = targetGo.GetComponents(typeof(IInitializePotentialDragHandler));

                foreach (var comp in targetComps)
				{
					if(comp == this)
                    {
						continue;
                    }

					curDragHandler.initializePotentialDragHandler = comp as IInitializePotentialDragHandler;
					if(curDragHandler.initializePotentialDragHandler != null)
					{
						curDragHandler.beginDragHandler = curDragHandler.initializePotentialDragHandler as IBeginDragHandler;
						curDragHandler.dragHandler = curDragHandler.initializePotentialDragHandler as IDragHandler;
						curDragHandler.endDragHandler = curDragHandler.initializePotentialDragHandler as IEndDragHandler;

						//find nested compent successfully
						if(curDragHandler.beginDragHandler != null && curDragHandler.dragHandler != null && curDragHandler.endDragHandler != null)
						{
							break;
						}
						else
						{
							curDragHandler.ClearHandler();
						}
                    }
				}
            }
		}
	}

	//实际负责冒泡的代理类
	class DragDispatchHandler : IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public IInitializePotentialDragHandler initializePotentialDragHandler;
		public IBeginDragHandler beginDragHandler;
		public IDragHandler dragHandler;
		public IEndDragHandler endDragHandler;

		public void OnInitializePotentialDrag(PointerEventData eventData)
        {
			if(initializePotentialDragHandler != null)
            {
				initializePotentialDragHandler.OnInitializePotentialDrag(eventData);
            }
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if(beginDragHandler != null)
            {
				beginDragHandler.OnBeginDrag(eventData);
            }
		}

		public void OnDrag(PointerEventData eventData)
		{
			if(dragHandler != null)
            {
				dragHandler.OnDrag(eventData);
            }
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if(endDragHandler != null)
            {
				endDragHandler.OnEndDrag(eventData);
            }
		}

		public void ClearHandler()
		{
			initializePotentialDragHandler = null;
			beginDragHandler = null;
			dragHandler = null;
			endDragHandler = null;
		}
	}
}
