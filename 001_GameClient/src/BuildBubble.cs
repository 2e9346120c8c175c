/*
 * A tappable map bubble for one build id. It shows one of two icons over a background, and a tap
 * passes its id to the sub-island's ClickBuild.
 */
using GameClient;
using UnityEngine;

public class BuildBubble : MonoBehaviour
{
    public SpriteRenderer bg;
    public SpriteRenderer icon1;
    public SpriteRenderer icon2;

    private string _id;

    public string GetId()
    {
        return _id;
    }

    /// <summary>
    /// Init must run before a tap, because OnTouchBubble sends the stored id. Both icons sit one
    /// sorting order above the background, so a background at 20 gets icons at 21.
    /// </summary>
    public void Init(string id, int sortingOrder)
    {
        _id = id;
        bg.sortingOrder = sortingOrder;
        icon1.sortingOrder = sortingOrder + 1;
        icon2.sortingOrder = sortingOrder + 1;
    }

    /// <summary>
    /// Only 0 and 1 are handled. Any other index leaves both icons as they are.
    /// </summary>
    public void StateChange(int index)
    {
        if (index == 0)
        {
            icon1.gameObject.SetActive(true);
            icon2.gameObject.SetActive(false);
        }
        else if (index == 1)
        {
            icon1.gameObject.SetActive(false);
            icon2.gameObject.SetActive(true);
        }
    }

    public void OnTouchBubble()
    {
        Client.Ins.SubIsland.ClickBuild(_id);
    }
}
