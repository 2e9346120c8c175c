/*
 * A draggable product entry in the production dialog. 2D trigger enters and exits against the
 * object named ItemSelectPannel set selected and report it through OnSelect along with the drag
 * state. Ending a drag reports the final selected value through OnDragEnd. A press shows the
 * shared tip with the product's details.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UI;
using XPlugin.Update;

public class BuildOutputItem : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// True after the collider left the selection panel, false after it re-entered; starts false.
    /// </summary>
    bool selected;
    public GameClient.SubItemData data;
    public System.Action<BuildOutputItem, bool, bool> OnSelect;
    public System.Action<BuildOutputItem, bool> OnDragEnd;
    public Image Icon;
    bool onDrag = false;
    /// <summary>
    /// Cost of one unit, rebuilt from data by SetData.
    /// </summary>
    public List<GameClient.SubItemAmount> ProduceNeedItem = new List<GameClient.SubItemAmount>();
    public UIDrag uiDrag;
    SubBuildItemTip tip
    {
        get
        {
            // Creates the tip under this item when no instance exists yet.
            if (Singleton<SubBuildItemTip>.Ins == null)
            {
                Instantiate(UResources.Load<GameObject>("UI/Subisland/SubBuildItemTip"), transform);
            }
            return Singleton<SubBuildItemTip>.Ins;
        }
    }
    
   private void OnEnable()
    {
        // Hooked here and unhooked in OnDisable, so an inactive item gets no drag callbacks.
        uiDrag._OnBeginDrag+= OnBeginDrag;
        uiDrag._OnDrag+= OnDrag;
        uiDrag._OnEndDrag+= OnEndDrag;
    }

    private void OnDisable()
    {
        uiDrag._OnBeginDrag-= OnBeginDrag;
        uiDrag._OnDrag-= OnDrag;
        uiDrag._OnEndDrag -= OnEndDrag;
    }

    private void OnBeginDrag()
    {
        onDrag = true;
    }

    private void OnDrag()
    {
    }

    private void OnEndDrag(PointerEventData eventData)
    {
        onDrag = false;
        OnDragEnd?.Invoke(this, selected);
    }
    public void SetData(int _index, GameClient.SubItemData _data)
    {
        data = _data;
        ProduceNeedItem.Clear();
        if (data != null)
        {
            Icon.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteSubIsLandByID(data.Img);
            foreach (var item in data.ProduceNeedItem)
            {
                // Each key is an item id looked up in SubItem; its value is the amount needed.
                var item2 = new GameClient.SubItemAmount(GameClient.Client.Ins.SubItem[item.Key], item.Value);
                ProduceNeedItem.Add(item2);
            }
        }
        
        // A null product hides the node.
        gameObject.SetActive(data != null);
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.name.Equals("ItemSelectPannel"))
        {
            selected = false;
            OnSelect?.Invoke(this, selected, onDrag);
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.name.Equals("ItemSelectPannel"))
        {
            selected = true;
            // The tip is hidden before listeners learn that the item left the panel.
            HideTip();
            OnSelect?.Invoke(this, selected, onDrag);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        ShowTip();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
    }
    void ShowTip()
    {
        tip.gameObject.SetActive(true);
        tip.transform.SetParent(transform);
        tip.rectTransform().anchoredPosition = new Vector2(0, 100);
        tip.SetData(data);
    }
    void HideTip()
    {
        if (tip != null)
        {
            tip.gameObject.SetActive(false);
        }
    }
}
