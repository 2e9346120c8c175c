/*
 * Shows one material a build needs, as an icon and "owned/needed" text. A shortfall turns the
 * owned count red and shows the search button; otherwise a tick shows. Search closes the menu and
 * asks the sub-island to find a build for that item.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

public class BuildNeedItem : MonoBehaviour
{
    public Image icon;
    public Text amount;
    public GameObject search;
    public GameObject tick;
    int _itemId;
    /// <summary>
    /// Read from the bag on every access, so Fresh must set _itemId before touching it.
    /// </summary>
    SubBagInfo _info => GameClient.Client.Ins.SubBag[_itemId];
    public void Fresh(int itemId, int count)
    {
        _itemId = itemId;
        icon.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteSubIsLandByID(_info.Data.Img);
        if (_info.Amount < count)
        {
            // For example, owning 3 of 5 shows a red 3 followed by /5.
            amount.text = string.Format("<color=red>{0}</color>/{1}", _info.Amount, count);
            search.SetActive(true);
            tick.SetActive(false);
        }
        else if (_info.Amount >= count)
        {
            amount.text = string.Format("{0}/{1}", _info.Amount, count);
            search.SetActive(false);
            tick.SetActive(true);
        }
    }
    public void OnTouchSearch()
    {
        UI.ModMenu.Ins.Back(true);
        GameClient.Client.Ins.SubIsland.FindBuild(_itemId);
    }
}
