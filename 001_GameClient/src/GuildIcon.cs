/*
 * Shows a guild emblem as a background sprite under an icon sprite, each resolved from a numeric
 * id through Utility.GetSpriteByID; SetData sets both, and SetBg and SetIcon set one each.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

public class GuildIcon : MonoBehaviour
{
    public Image bg;
    public Image icon;

    public void SetData(int _bg, int _icon)
    {
        bg.sprite = GetSprite(_bg);
        icon.sprite = GetSprite(_icon);
    }

    public void SetBg(int _bg)
    {
        bg.sprite = GetSprite(_bg);
    }

    public void SetIcon(int _icon)
    {
        icon.sprite = GetSprite(_icon);
    }

    Sprite GetSprite(int id)
    {
        return Singleton<Utility>.Ins.GetSpriteByID(id);
    }
}
