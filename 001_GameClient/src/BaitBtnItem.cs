/*
 * Runs one bait button on a parent wheel. Dragging any button spins the parent around its screen
 * position, and every frame each button fades itself through three alpha gradients based on where
 * it sits relative to the parent's center. SetData must run before dragging or fading, because it
 * fixes the fade span and caches the parent's screen point. SetBaitData and ClearBait fill or
 * empty the slot. The icon shows only while the button is left of center and holds bait, and
 * OnSelect reports through _OnSelect only when bait is set.
 */
using System;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UiEffect;
using XUI;
using UI;

public class BaitBtnItem : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public GradientAlpha bgGradient;
    public GradientAlpha iconGradient;
    public GradientAlpha highLightBgGradient;
    public Image icon;
    public GameObject highLightBg;

    private float eachEulerRadius;
    private float eachGradient;
    private bool flip;
    private Vector2 normal = new Vector2(0, 1);
    private float startFadeAngle;
    private Vector2 parentScreenPos;

    public Action OnDragEndAction;
    public SubItemInfo baitInfo;
    public Action<BaitBtnItem> _OnSelect;

    public void SetData(float _eachEuler)
    {
        // _eachEuler is in degrees. eachGradient moves the gradient offset 2 units across one
        // span. With 30, startFadeAngle is -30: an angle of -30 gives offset -1, and 0 gives -1 +
        // 30 * 2/30 = 1. The parent screen point is captured only here, so it no longer matches if
        // the parent moves afterwards.
        eachEulerRadius = Mathf.Deg2Rad * _eachEuler;
        eachGradient = 2 / _eachEuler;
        startFadeAngle = -_eachEuler;
        parentScreenPos = RectTransformUtility.WorldToScreenPoint(Singleton<EffectManager>.Ins.UICamera, transform.parent.position);
    }

    public void SetBaitData(SubItemInfo info)
    {
        baitInfo = info;
        icon.gameObject.SetActive(true);
        icon.sprite = Singleton<Utility>.Ins.GetSpriteSubIsLandByID(info.Data.Img);
    }

    public void ClearBait()
    {
        baitInfo = null;
        icon.gameObject.SetActive(false);
        highLightBg.SetActive(false);
    }

    private void Update()
    {
        SetAlphaGradient();
    }

    private void SetAlphaGradient()
    {
        var pos = transform.position - transform.parent.position;
        var direct = new Vector2(pos.x, pos.y);

        //像右下和左下翻的区别
        if (direct.y < 0)
        {
            // Below the center the alpha sides are swapped and flipCoef becomes -1, which mirrors
            // the fade.
            bgGradient.alphaLeft = 0;
            iconGradient.alphaLeft = 0;
            highLightBgGradient.alphaLeft = 0;

            bgGradient.alphaRight = 1;
            iconGradient.alphaRight = 1;
            highLightBgGradient.alphaRight = 1;

            flip = true;
        }
        else
        {
            bgGradient.alphaLeft = 1;
            iconGradient.alphaLeft = 1;
            highLightBgGradient.alphaLeft = 1;

            bgGradient.alphaRight = 0;
            iconGradient.alphaRight = 0;
            highLightBgGradient.alphaRight = 0;

            flip = false;
        }
        int flipCoef = flip ? -1 : 1;

        // A positive angle means the button is right of center (x > 0), where the icon is hidden.
        // A negative angle shows it again only when bait is set.
        float angle = GetAngle(direct);
        if (angle > 0)
        {
            if (icon.gameObject.activeSelf)
                icon.gameObject.SetActive(false);
        }
        if (angle < 0 && !icon.gameObject.activeSelf)
        {
            if (baitInfo != null)
                icon.gameObject.SetActive(true);
        }

        if (angle < startFadeAngle)
        {
            // Before the fade span starts, the offset stays pinned at -1 times flipCoef.
            bgGradient.gradientOffsetHorizontal = -1 * flipCoef;
            iconGradient.gradientOffsetHorizontal = -1 * flipCoef;
            highLightBgGradient.gradientOffsetHorizontal = -1 * flipCoef;

        }
        else
        {
            angle -= startFadeAngle;
            bgGradient.gradientOffsetHorizontal = (-1 + angle * eachGradient) * flipCoef;
            iconGradient.gradientOffsetHorizontal = (-1 + angle * eachGradient) * flipCoef;
            highLightBgGradient.gradientOffsetHorizontal = (-1 + angle * eachGradient) * flipCoef;
        }
    }

    /// <summary>
    /// 获得夹角
    /// </summary>
    private float GetAngle(Vector2 direct)
    {
        // cos夹角 = (a * b) / (|a| * |b|)
        int coef = direct.x > 0 ? 1 : -1;

        // Gives the angle in degrees between direct and straight up, negated when x is not
        // positive, then folds it into -90..90. For example, (1, -1) gives acos(-0.707) = 135,
        // folded to 45, and (-1, -1) gives -135, folded to -45.
        var result = Mathf.Acos(Vector2.Dot(direct, normal) / (direct.magnitude)) * 180f / Mathf.PI * coef;
        if (result > 90)
        {
            result = 180 - result;
        }
        if (result < -90f)
        {
            result = -(180f + result);
        }
        return result;
    }

    private Vector2 lastDragPosition;
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (SubFishingDialog.Ins.canRotate)
        {
            lastDragPosition = eventData.position;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (SubFishingDialog.Ins.canRotate)
        {
            var screenVec = lastDragPosition - parentScreenPos;
            // Takes the signed angle from the current pointer vector to the previous one, both
            // measured from the parent's screen point, and applies it negated so the parent turns
            // with the pointer. lastDragPosition then advances, so each event adds only its own
            // increment.
            var angle = Vector2.SignedAngle(eventData.position - parentScreenPos, screenVec);

            transform.parent.Rotate(0, 0, -angle);

            lastDragPosition = eventData.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (SubFishingDialog.Ins.canRotate)
        {
            OnDragEndAction?.Invoke();
        }
    }

    private void OnDestroy()
    {
        _OnSelect = null;
        OnDragEndAction = null;
    }

    public void OnSelect()
    {
        if (baitInfo == null)
        {
            return;
        }
        highLightBg.SetActive(true);
        _OnSelect?.Invoke(this);
    }

    public void UnSelect()
    {
        highLightBg.SetActive(false);
    }
}
