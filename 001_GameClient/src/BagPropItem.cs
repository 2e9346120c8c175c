/*
 * Displays one bag slot. RenewViewInfo shows the icon and count text, and gives the icon the
 * GrayUI material when the count is zero or negative. HideComponent hides both for an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagPropItem : MonoBehaviour
{
    public Image Icon;
    public Text TextCount;
    private RectTransform rectTr;
    public Material GrayUI;

    public void HideComponent()
    {
        Icon.gameObject.SetActive(false);
        TextCount.gameObject.SetActive(false);
    }
    public void RenewViewInfo(Sprite sprite, int count)
    {
        Icon.gameObject.SetActive(true);
        TextCount.gameObject.SetActive(true);

        Icon.sprite = sprite;
        TextCount.text = count.ToString();
        if (count <= 0)
        {
            Icon.material = GrayUI;

        }
        else
        {
            Icon.material = null;

        }
    }
}
