/*
 * Shows a collectible item on the sub-island. It picks the sprite from an item type or from a
 * sub-island item id. The item can then be moved by a tween, by a curved hop, or by flying it into
 * the UI. Flying first moves the object under the main sub-island dialog and gives it a UI Image
 * copy of its sprite. isFlying stays true until the flight finishes, so subclasses can ignore
 * input during it.
 */
using DG.Tweening;
using GameClient;
using NaughtyAttributes;
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;
using FX;
public class SubMaterial : MonoBehaviour
{
    public Sprite[] sprites;
    public SpriteRenderer icon;
    public AnimationCurve jumpCurve;
    [NonSerialized] public int itemId;
    [NonSerialized] public bool isFlying;

    /// <summary>
    /// SubStamina uses the first entry of the serialized sprites array. Other types look up their
    /// sprite by the enum's numeric value. This overload leaves itemId unchanged.
    /// </summary>
    public void Fresh(ItemType itemType)
    {
        if (itemType==ItemType.SubStamina)
        {
            icon.sprite = sprites[0];
            return;
        }

        icon.sprite = Utility.Ins.GetSpriteByID((int)itemType);
    }

    public void Fresh(int id)
    {
        SubItemData subItemData = Client.Ins.SubItem[id];
        icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(subItemData.Img);
        itemId = id;
    }
    
    /// <summary>
    /// Reads the screen position before reparenting. It then converts that position into local
    /// coordinates of the effect manager's UI pool rect through the UI camera, so the item stays
    /// where it appeared on screen.
    /// </summary>
    public void Change2UGUI()
    {
        var screenPos = Camera.main.WorldToScreenPoint(transform.position);
        if (gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }
        transform.SetParent(XUI.SingleUiBehaviour<SubisLandMainDialog>.Ins.transform);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(Singleton<EffectManager>.Ins.UIPool.GetComponent<RectTransform>(), screenPos, Singleton<EffectManager>.Ins.UICamera,  out var newLocalPos);
        // 设置物品坐标
        transform.localPosition = newLocalPos;
        //另创建图标
        GameObject icon1 = new GameObject("icon2");
        Image image = icon1.AddComponent<Image>();
        image.sprite = icon.sprite;
        icon1.transform.SetParent(transform);
        icon1.transform.localPosition = new Vector3(0, 0, 0);
        //关闭原图标
        icon.gameObject.SetActive(false);
        //重置新图标大小
        icon1.GetComponent<Image>().SetNativeSize();
        //设置大小
        transform.localScale = new Vector3(1, 1, 1);
    }

    public void Move2(Vector3 targetPos, float time, Action cb = null)
    {
        transform.DOMove(targetPos, time).OnComplete(() => { cb?.Invoke(); });
    }
    
    public void Jump2Pos(Vector3 initPos,Vector3 targetPos, float time, Action cb=null)
    {
        transform.position = initPos;
        Vector3 line = targetPos - initPos;
        // Moves in a straight line while jumpCurve, sampled at the same 0 to 1 progress, lifts
        // only the child icon by 0.3 times the curve value. For example, at progress 0.5 with a
        // curve value of 1, the item is halfway there and the icon sits 0.3 higher.
        DOVirtual.Float(0,1,time, (res) =>
        {
            transform.position = initPos + line * res;
            icon.transform.SetLocalPositionY( 0.3f * jumpCurve.Evaluate(res));
            // The callback relies on the final update reporting a progress of exactly 1.
            if (res == 1) 
                cb?.Invoke();
        });
    }

    /// <summary>
    /// Grows to 1.2 scale in 0.072 seconds, then moves to the target's world position. isFlying is
    /// cleared before the callback runs.
    /// </summary>
    public void Fly2(Transform targetTran, float time, Action cb = null)
    {
        isFlying = true;
     
        Change2UGUI();
        
        var flySeq = DOTween.Sequence();
        flySeq.Append(transform.DOScale(1.2f, 0.072f));
        flySeq.Append(transform.DOMove(targetTran.position, time).OnComplete(() =>
        {
            isFlying = false;
            
            void b()
            {
                cb?.Invoke();
            }

            b();
        }));
    }
}
