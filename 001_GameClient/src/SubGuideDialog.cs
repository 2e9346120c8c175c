/*
 * A tutorial overlay for the sub-island. It darkens the screen except for a circular hole over a
 * target, forwards pointer events in that area to callbacks carried by SubGuideParam, and can show
 * a looping finger, an arrow, and a text bubble with an avatar. Show reuses an open instance
 * through SetData; otherwise it opens the dialog. Each frame, Update eases the hole's centre and
 * radius toward their targets, so a new target animates the hole instead of making it jump.
 */
using DG.Tweening;
using Game;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using FX;

public class SubGuideDialog : SingleUiBehaviour<SubGuideDialog>
{
    public DarkHole darkHole;
    public GuideClick guideClick;
    public RectTransform clickArea;
    public GameObject clickBg;
    public GameObject avator;
    public GameObject guideNode;
    public RectTransform finger;
    public GameObject arrow;
    public Text content;
    public RectTransform contentBg;
    private float radiusTarget = 200;
    private float modifyRadiusSpeed = 4;
    private float radius;

    private SubGuideParam param;
    private Vector3 holeDestination; // 开启黑洞的终点位置
    private Vector3 targetPos; // 当前黑洞位置
    private Tween fingerAni;
    public Transform tempObjParent;
    private Sequence twe;
    
    public static void Show(SubGuideParam param)
    {
        if (Ins != null)
        {
            Ins.SetData(param);
            return;
        }
        ModMenu.Ins.Overlay(new[] { "UI/SubisLand/SubGuideDialog" }, param);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // Starts with a radius of 1000 at the screen origin, so on the first frames the hole
        // shrinks and slides onto the target.
        radius = 1000;
        targetPos = Singleton<EffectManager>.Ins.UICamera.ScreenToWorldPoint(Vector3.zero);
        var data = (SubGuideParam) args[0];
        
        SetData(data);
        SetTouchEnable(false);
        // Sorting order 70 is set so the guide draws above lower-ordered canvases.
        GetComponent<Canvas>().sortingOrder = 70;
        
    }

    public override void OnUIClose()
    {
        SetTouchEnable(true);
    }


    public void SetData(SubGuideParam p)
    {
        param = p;
        SetGuideNodePos(p);
        arrow.SetActive(param.IsShowArrow);
        // param.targetPos is a screen point, converted through the UI camera into the world
        // position the hole moves toward.
        holeDestination = Singleton<EffectManager>.Ins.UICamera.ScreenToWorldPoint(param.targetPos);
        
        radiusTarget = param.radius;
        // The click area is a square with sides equal to the radius value, centred on the hole's
        // destination.
        clickArea.sizeDelta = new Vector2(radiusTarget, radiusTarget);
        clickArea.position = new Vector3(holeDestination.x, holeDestination.y, 0);
        SetClickAction();

        darkHole.gameObject.SetActive(param.showBlackHole);
        finger.gameObject.SetActive(param.showFinger);
        if (param.showFinger)
        {
            finger.transform.position = param.fingerStartPos;
            // The finger moves from its start to its end position over 2 s, restarting endlessly
            // until the tween is killed.
            fingerAni = finger.DOMove(param.fingerEndPos, 2).SetLoops(-1);
        }
        else
        {
            fingerAni?.Kill();
        }

        // 是否展示黄花老闺蜜
        string contentLocalized = string.Empty;
        // The avatar and bubble show only when the key is non-empty and present in the localized
        // dictionary.
        bool showAvator = !string.IsNullOrEmpty(param.contentLocalizedKey) && LocalizedDict.Ins.Dict.TryGetValue(param.contentLocalizedKey, out contentLocalized);
        contentBg.gameObject.SetActive(showAvator);
        if (showAvator)
        {
           content.text  = contentLocalized;
        }
        avator.SetActive(showAvator);
 
    }

    private void SetClickAction()
    {
        guideClick.ActClick = param.ActClick;
        guideClick.ActPointerDown = param.ActPointerDown;

        guideClick.ActPointerUp = param.ActPointerUp;
        guideClick.ActPointerEnter = param.ActPointerEnter;

        guideClick.ActPointerExit = param.ActPointerExit;
        guideClick.ActBeginDrag = param.ActBeginDrag;

        guideClick.ActOnDrag = param.ActOnDrag;
        guideClick.ActEndDrag = param.ActEndDrag;
    }


    private void SetGuideNodePos(SubGuideParam p)
    {
        var pos = p.GuideNodePos;
        guideNode.transform.localPosition = pos;

        p.GuideNodePos = Vector3.zero; // 用于修改guideNode的位置，使用后置为0
    }

    void Update()
    {
        targetPos = Vector3.Lerp(targetPos, holeDestination,
            Time.unscaledDeltaTime * modifyRadiusSpeed * 10); // 十倍速度处理跳转
        // Unlike the centre, the radius uses scaled Time.deltaTime, so it follows the time scale.
        // Each frame it closes a fraction of deltaTime × 4 of the remaining gap.
        radius = Mathf.Lerp(radius, radiusTarget, Time.deltaTime * modifyRadiusSpeed);
        darkHole.SetByWorld(targetPos, new Vector2(radius, radius));
    }

    public void Close()
    {
        StopArrowAction();
        ModMenu.Ins.Back();
    }


    public void SetTouchEnable(bool enable)
    {
        // When touches are disabled, the full-screen click background is active.
        clickBg.SetActive(!enable);
    }
    
    public void SetArrowState(int dir)
    {
        // Shows the arrow only if the param asks for it, then clears the flag, so the arrow is set
        // up once per param and any later call hides it.
        bool oldValue = param.IsShowArrow;
        arrow.SetActive(oldValue);
        param.IsShowArrow = false;
        if (!oldValue)
            return;
      
        ArrowDirection(dir);
        StartArrowAction(arrow, dir);
    }

    private void ArrowDirection(int dir)
    {
        Vector3 newPos;
        // newPos is the target point in world space, and only the Up and Down cases use it.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(SubisLandMainDialog.Ins.GetComponent<RectTransform>(), param.targetPos, Singleton<EffectManager>.Ins.UICamera, out newPos);
        switch (dir)
        {
            case (int)SubGuideParam.Arror.Left:
                arrow.transform.rotation = Quaternion.Euler(0, 0, 180);
                break;
            case (int)SubGuideParam.Arror.Up:
                arrow.transform.rotation = Quaternion.Euler(0, 0, 0);
                arrow.transform.position = new Vector3(newPos.x, newPos.y + 2, 0);
                break;
            case (int)SubGuideParam.Arror.Right:
                arrow.transform.rotation = Quaternion.Euler(0, 0, 90);
                break;
            case (int)SubGuideParam.Arror.Down:
                arrow.transform.rotation = Quaternion.Euler(0, 0, -90);
                arrow.transform.position = new Vector3(newPos.x + 2, newPos.y, 0);
                break;
            case (int)SubGuideParam.Arror.LeftUp:
                arrow.transform.rotation = Quaternion.Euler(0, 0, 135);
                break;
            case (int)SubGuideParam.Arror.RightUp:
                arrow.transform.rotation = Quaternion.Euler(0, 0, 45);
                break;
            case (int)SubGuideParam.Arror.RightDown:
                arrow.transform.rotation = Quaternion.Euler(0, 0, -45);
                break;
            case (int)SubGuideParam.Arror.LeftDown:
                arrow.transform.rotation = Quaternion.Euler(0, 0, -135);
                break;
        }
    }
    
    public void StartArrowAction(GameObject arrow, int dir)
    {
        float arrowPos;
        // Only Up and Down bounce: Up moves 30 units down on local y and back, Down moves 30 units
        // on local x and back, 0.5 s per leg, looping without end.
        switch (dir)
        {
            case (int)SubGuideParam.Arror.Up:
                arrowPos = arrow.transform.localPosition.y;
                twe = DOTween.Sequence().Append(arrow.transform.DOLocalMoveY(arrowPos - 30, 0.5f)).Append(arrow.transform.DOLocalMoveY(arrowPos, 0.5f)).SetLoops(-1);
                break;
            case (int)SubGuideParam.Arror.Down:
                arrowPos = arrow.transform.localPosition.x;
                twe = DOTween.Sequence().Insert(0, arrow.transform.DOLocalMoveX(arrowPos - 30, 0.5f)).Insert(0.5f, arrow.transform.DOLocalMoveX(arrowPos, 0.5f)).SetLoops(-1);
                break;
        }
    }

    public void StopArrowAction()
    {
        twe?.Kill();
    }
}
