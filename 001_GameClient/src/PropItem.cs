/*
 * Runs one prop slot in a bar. SetData fetches the prop at PropIndex from the island's current
 * prop list, and RenewViewInfo shows its icon and the balance of its currency. When that balance
 * is zero, the icon turns grey and a search button appears. Pressing a usable slot spawns a copy
 * of the icon for UiDrag to move, and releasing the drag outside the parent's rectangle uses the
 * prop at the release point. Update mirrors the prop's cooldown onto a fill mask every frame.
 */
using FX;
using GameClient;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PropItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image Icon;
    public Text TextCount;
    private RectTransform rectTr;
    private RectTransform fakeIconTr;

    public UIDrag UiDrag;

    public GameObject FakeIconPrefab;
    public SubProp PropData;
    public Image CdMaskImg;
    public int PropIndex;
    public Material GrayUI;public GameObject Search;

    public void SetData()
    {
        SubProp prop;
        // A missing index leaves PropData null, which hides the icon and count.
        Client.Ins.SubIsland.CurPropList.TryGetValue(PropIndex, out prop);
        PropData = prop;
        RenewViewInfo();
    }

    private void Start()
    {
        rectTr = transform as RectTransform;
    }

    

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handler attached only while
        // the slot is enabled, with no duplicate after re-enabling.
        if(UiDrag != null)
        {
            UiDrag._OnEndDrag += OnEndDrag;
        }
    }

    private void OnDisable()
    {
        if (UiDrag != null)
        {
            UiDrag._OnEndDrag -= OnEndDrag;
        }
    }

    private void CheckButtonState()
    {
        if (PropData != null)
        {
            CdMaskImg.gameObject.SetActive(PropData.isInCd);
            CdMaskImg.fillAmount = PropData.CdFillAmount;
        }        
    }

    private int GetAmount()
    {
        int result = 0;
        if(PropData != null)
        {
            // The amount is the holding of the currency item matching the prop's Currency type,
            // not a count of the prop itself. It is 0 when there is no prop or no such item.
            var coin = Client.Ins.SubItem.FindItemByType(PropData.Data.Currency);
            if(coin != null)
            {
                result = coin.NowAmount;
            }
        }

        return result;
    }

    public void HideComponent()
    {
        Icon.gameObject.SetActive(false);
        TextCount.gameObject.SetActive(false);
    }

    public void RenewViewInfo()
    {
        Icon.gameObject.SetActive(PropData != null);
        TextCount.gameObject.SetActive(PropData != null);
        if (PropData != null)
        {
            Icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(PropData.Data.Img);
            if (GetAmount() <= 0)
            {
                Icon.material = GrayUI;
                Search.SetActive(true);
            }
            else
            {
                Icon.material = null;
                Search.SetActive(false);
            }
            TextCount.text = GetAmount().ToString();
        }
    }

    /// <summary>
    /// 技能刷新界面使用
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="count"></param>
    public void RenewViewInfo(Sprite sprite, int count)
    {
        // Sets the icon and count directly, leaving the material and search button as they were.
        Icon.gameObject.SetActive(true);
        TextCount.gameObject.SetActive(true);

        Icon.sprite = sprite;
        TextCount.text = count.ToString();
    }

    public void RefreshUIDrag()
    {
        // GetAmount() > 0 comes first and is false when PropData is null, so PropData.isInCd is
        // only read for a loaded prop; the same order guards OnPointerDown.
        UiDrag.enabled = GetAmount() > 0 && Icon.gameObject.activeSelf && !PropData.isInCd;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GetAmount() > 0 && UiDrag != null && Icon.gameObject.activeSelf && !PropData.isInCd)
        {
            // The copy is parented to this slot, and the slot moves to sibling index 10 so it
            // draws above the other slots while dragging. OnPointerUp destroys the copy and sends
            // the slot back to index 0.
            fakeIconTr = Instantiate(FakeIconPrefab, this.transform).transform as RectTransform;
            if (fakeIconTr != null)
            {
                fakeIconTr.GetComponent<Image>().sprite = Icon.sprite;
                transform.SetSiblingIndex(10);
                UiDrag.SetMovingTr(fakeIconTr);
            }
        }


    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (fakeIconTr != null)
        {
            Destroy(fakeIconTr.gameObject);
        }

        transform.SetSiblingIndex(0);
    }

    private void OnEndDrag(PointerEventData eventData)
    {
        if (GetAmount() > 0 &&  fakeIconTr != null)
        {
            var canUseArea = transform.parent as RectTransform;

            //PointerEventData클래스의 position에는 마우스툭의 좌표가 있으므로 UI좌표로 바꾸어준다.
            Vector2 pos;

            // The screen point is converted into the parent's local space through the UI camera.
            // The prop is used only when that point falls outside the parent's rect, meaning it
            // was dragged off the bar, and UseProp receives the original screen position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canUseArea, eventData.position, Singleton<EffectManager>.Ins.UICamera, out pos);
            if (!canUseArea.rect.Contains(pos))
            {
                Client.Ins.SubIsland.UseProp(eventData.position, PropData.Data, PropIndex);
            }
        }

        
        
    }

    public void OnClickSearch()
    {
        // Asks the island to locate a building by this prop's id; the search button offering this
        // is shown when the currency balance is zero.
        Client.Ins.SubIsland.FindBuild(PropData.Data.Id);
    }

    private void Update()
    {
        CheckButtonState();
    }
}
