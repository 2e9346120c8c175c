/*
 * Lets a UI element be dragged with the pointer and snaps it back to its starting anchored
 * position on release. Sub-island camera movement is turned off while the drag lasts. Setup waits
 * for the end of the first frame before reading the rect, the canvas and the start position. It
 * then marks the build output dialog as loaded if one exists. Callbacks let the owner react to the
 * start of the drag, each move and the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDrag : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    RectTransform rectTr;
    RectTransform canvasRec;
    Vector2 originPos;
    Vector2 dragBeginPos;
    Vector2 mousePos;
    public System.Action _OnDrag;
    public System.Action<PointerEventData> _OnEndDrag;
    public System.Action _OnBeginDrag;
    private void Start()
    {
        StartCoroutine(SetData());
    }

    IEnumerator SetData()
    {
        // Waiting gives callers the rest of the frame to choose the rect with SetMovingTr before
        // originPos is captured.
        yield return new WaitForEndOfFrame();
        // Falls back to the own transform unless a rect was set earlier through SetMovingTr.
        if (rectTr == null)
            rectTr = transform as RectTransform;
        canvasRec = GetComponentInParent<Canvas>().transform as RectTransform;
        originPos = rectTr.anchoredPosition;
        if (XUI.SingleUiBehaviour<BuildOutputDialog>.Ins != null)
        {
            XUI.SingleUiBehaviour<BuildOutputDialog>.Ins.loadDone = true;
        }
    }
    public void SetMovingTr(RectTransform tr)
    {
        rectTr = tr;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Singleton<SubIslandCamera>.Ins.SetCameraCanMove(false);
        dragBeginPos = rectTr.anchoredPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRec, eventData.position, eventData.pressEventCamera,out mousePos);
        _OnBeginDrag?.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 pointerPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRec,eventData.position,eventData.pressEventCamera,out pointerPos);
        // Movement is measured in canvas-local units from where the drag began, not frame by
        // frame. A pointer 30 units right of its start puts the element 30 right of dragBeginPos.
        Vector2 difference = new Vector2(pointerPos.x - mousePos.x, pointerPos.y - mousePos.y);
        rectTr.anchoredPosition = dragBeginPos + difference;
        _OnDrag?.Invoke();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Snaps back before calling the callback, so handlers see the restored position. Camera
        // movement is turned back on last.
        rectTr.anchoredPosition = originPos;
        _OnEndDrag?.Invoke( eventData);
        Singleton<SubIslandCamera>.Ins.SetCameraCanMove(true);
    }
}
