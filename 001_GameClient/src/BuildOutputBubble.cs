/*
 * A tappable bubble that shows a build's ready output item. Fresh stores the build id and layers
 * the particle renderers and the icon. Show sets the item sprite and activates the bubble, and
 * Hide deactivates it. A tap asks the sub-island to collect the output for the stored id.
 */
using GameClient;
using Google.Protobuf.WellKnownTypes;
using UnityEngine;
using XUI;
using UI;

public class BuildOutputBubble : MonoBehaviour
{
    public SpriteRenderer icon;
    public ParticleSystem particle;
    private string _id;
    private bool _isInit;
    private int itemId;

    /// <summary>
    /// _isInit stays false until Fresh runs, so the tip sound plays only on enables after the first
    /// Fresh.
    /// </summary>
    public void OnEnable()
    {
        if (_isInit)
        {
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.CardTip);
        }
    }

    public void Fresh(string id, int sortingOrder)
    {
        _id = id;
        Renderer[] rList = particle.transform.GetComponentsInChildren<Renderer>();
        int index = 1;
        foreach (var r in rList)
        {
            r.sortingLayerID = SortingLayer.NameToID("Default");
            // Each particle renderer gets its own order, counting up from sortingOrder + 1, and
            // the icon goes above them all. With sortingOrder 10 and two renderers, they get 11
            // and 12 and the icon gets 13.
            r.sortingOrder = sortingOrder + index++;
        }

        icon.sortingOrder = sortingOrder + index;
        _isInit = true;
    }

    public void OnTouchBubble()
    {
        Client.Ins.SubIsland.CollectBuildOutput(_id);
    }

    public void Show(int _itemId)
    {
        itemId = _itemId;
        SubItemData item = Client.Ins.SubItem[itemId];
        // If no item is found, the sprite from before is kept, but the bubble is still shown.
        if (item != null)
        {
            icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(item.Img);
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Hide resets the item id to 0 so the bubble no longer holds an item.
        itemId = 0;
        gameObject.SetActive(false);
    }
}
