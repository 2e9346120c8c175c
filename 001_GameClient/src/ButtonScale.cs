/*
 * Scales a UI button with short linear DOTween tweens as the pointer enters, presses, releases or
 * leaves it. When ProhibitMove is set in the tile scene and no guide is running, pressing also
 * stops the camera follow from moving and releasing lets it move again.
 */
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;


[AddComponentMenu("Tween/ButtonScale")]
public class ButtonScale : MonoBehaviour, SUGUIEventSystemsInterface, IPointerEnterHandler, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler
{
    [Header("缩放尺寸")]
    //放大到的尺寸
    public Vector3 max = new Vector3(1.1f, 1.1f, 1.1f);
    
    //初始大小
    public Vector3 to = Vector3.one;
    
    [Header("按下")]
    //按下状态
    public Vector3 Down = new Vector3(0.95f, 0.95f, 0.95f);
    
    [Header("悬停")]
    //悬停
    public Vector3 hover = new Vector3(1, 1, 1);

    [Header("缩放时间")]
    //变化时间
    public float duration = 0.05f;

    [Header("禁止场景移动")]
    public bool ProhibitMove = false;

    /// <summary>
    /// Each call fetches the RectTransform again and starts a new DOScale toward the target over
    /// duration.
    /// </summary>
    private void Scale(Vector3 scale)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.DOScale(scale, duration).SetEase(Ease.Linear);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Scale(hover);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Scale(Down);
        if (ProhibitMove && EffectManager.Ins.sceneType == LoadingScene.TileScene)
        {
            // While a guide runs, the camera flag is left untouched on press and on release alike.
            if (Client.Ins.Guide.IsGuiding)
                return;
            //点击时禁止镜头移动
            if (SmoothFollow.Ins)
            {
                SmoothFollow.Ins.IsCanMove = false;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Scale(to);
        if (ProhibitMove && EffectManager.Ins.sceneType == LoadingScene.TileScene)
        {
            if (Client.Ins.Guide.IsGuiding)
                return;

            //松手时允许镜头移动
            if (SmoothFollow.Ins)
            {
                SmoothFollow.Ins.IsCanMove = true;
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving only resets to the rest size 'to'; the camera flag is restored by OnPointerUp
        // alone.
        Scale(to);
    }
}
