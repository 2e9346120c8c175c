/*
 * A ScrollRect that clears SmoothFollow's IsCanMove flag while a scroll drag is in progress
 * outside the home scene, and sets it again when the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollRectTouch : ScrollRect
{
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        if(Singleton<Game.SmoothFollow>.Ins.IsCanMove && Singleton<FX.EffectManager>.Ins.sceneType != UI.LoadingScene.HomeScene)
        {
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        // Outside the home scene, this sets IsCanMove to true whether or not OnBeginDrag cleared
        // it.
        if(Singleton<FX.EffectManager>.Ins.sceneType != UI.LoadingScene.HomeScene)
        {
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
        }
    }
}
