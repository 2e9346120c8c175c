/*
 * Feeds one bag item to an NPC to raise their satisfaction. Each feed spends one unit and adds the
 * item's SatisfactionPoint. A pooled copy of the icon flies along a Bezier curve to the dialog's
 * character icon, which then scales and refreshes. A press feeds at once and, while held, again
 * every longTapInterval seconds from Update. Feeding stops with a tip at satisfaction 100 or
 * above, or when none are left.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameClient;

public class SubSatisfactionItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image icon;
    public Text count;
    public GameObject flyIconPrefab;
    public Button btn;
    [Header("长按时执行投喂的间隔")]
    public float longTapInterval;
    [Header("飞行时间")]
    public float flyTime;
    [Header("飞行终点缩放")]
    public float flyEndScaleValue;
    float pointerDownTime = 0;
    bool isPointerDown = false;
    SubBagInfo bagInfo;
    Game.NpcInfo npcInfo;
    public void SetData(SubBagInfo info, int _npcId)
    {
        bagInfo = info;
        npcInfo = GameClient.Client.Ins.SubIsland.GetNpcInfo(_npcId);
        icon.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteSubIsLandByID(info.Data.Img);
        FreshBtn();
    }

    public void OnClick()
    {
        if (npcInfo == null)
        {
            return;
        }
        if (npcInfo.Satisfaction >= 100)
        {
            global::CommonTip.Show(LocalizedUtil.T("SatisfactionFull"));
            return;
        }
        if (!hasEnoughMaterial())
        {
            global::CommonTip.Show(LocalizedUtil.T("SatisfactionItemLack"));
            return;
        }
        // -1 removes one unit; FreshBtn then shows the new count and greys the icon at 0.
        GameClient.Client.Ins.SubBag.AddItem(bagInfo.Data.Id, -1);
        npcInfo.AddSatisfaction(bagInfo.Data.SatisfactionPoint);
        var flyObj = Game.UtilityNode.Ins.pool.Spawn(flyIconPrefab, transform.position, transform);
        flyObj.transform.localScale = Vector3.one;
        var image = flyObj.GetComponent<Image>();
        image.sprite = icon.sprite;

        FreshBtn();
        Sequence seq = DOTween.Sequence();
        Vector3 vector3 = transform.position;
        // A control point 2 units above the start bends the path upward.
        Vector3 vector4 = vector3 + new Vector3(0f, 2f, 0f);
        Vector3 position = BuildSatisfyDialog.Ins.characterIconTr.position;
        Vector3[] path = Util.GALTAVIOUtil.Bezier2Path(vector3, vector4, position);
        seq.Append(flyObj.transform.DOPath(path, flyTime, PathType.Linear, PathMode.Full3D)).Insert(0, flyObj.transform.DOScale(flyEndScaleValue, flyTime)).SetEase(Ease.InCirc).onComplete = () =>
        {
            BuildSatisfyDialog.Ins.DoCharacterScale();
            Game.UtilityNode.Ins.pool.Despawn(flyObj);
            BuildSatisfyDialog.Ins.RefreshUI();
        }; 
    }
    void FreshBtn()
    {
        var hasEnough = hasEnoughMaterial();
        btn.interactable = hasEnough;
        count.text = bagInfo.Amount.ToString();
        UGUIGrey.SetGreyMaterail(icon, !hasEnough);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;
        OnClick();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ResetTimer();
    }

    void ResetTimer()
    {
        isPointerDown = false;
        pointerDownTime = 0.0f;
    }
    void Update()
    {

        if (isPointerDown)
        {
            // Example: longTapInterval 0.5 held for 1.2 s feeds at the press, near 0.5 s and near
            // 1.0 s, since the timer resets to 0 on each feed.
            pointerDownTime += Time.deltaTime;
            if (pointerDownTime >= longTapInterval)
            {
                OnClick();
                pointerDownTime = 0f;
            }
        }
    }
    private bool hasEnoughMaterial()
    {
        // Reads the bag's live count by id rather than the cached bagInfo amount.
        return GameClient.Client.Ins.SubBag.GetSubitemCount(bagInfo.Data.Id) > 0;
    }
    private void OnDestroy()
    {
        if (Singleton<GameClient.Utility>.Ins != null)
        {
            // Clears the whole shared pool, and only while the Utility singleton still exists.
            Game.UtilityNode.Ins.pool.Clean(true);
        }
    }
}
