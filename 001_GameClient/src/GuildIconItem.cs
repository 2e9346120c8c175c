/*
 * Grid cell for picking a guild icon id or background id in the icon selection dialog. Awake binds
 * the cell to the icon or background selection event according to its type. OnEnable and OnDisable
 * register and remove the handler, and a click fires that event with the cell's id. Every enabled
 * cell of the same type hears the event and highlights itself only if the id matches, while
 * UpdateCell sets the first highlight from the dialog's current choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using GameClient.Guild;

public class GuildIconItem : OSA.SimpleCellView
{
    public enum GuildIconItemType
    {
        /// <summary>
        /// 头像
        /// </summary>
        icon
    ,
        /// <summary>
        /// 背景
        /// </summary>
        background
    }
    public Image iconImg;
    public Image bgImg;
    public Color selectedColor;
    public GuildIconItemType type;
    public GameObject goSelect;
    private int iconId;
    private ClientEvent onselectEvent;
    /// <summary>
    /// Unity runs Awake before OnEnable, so the event is bound before the first Register call.
    /// </summary>
    private void Awake()
    {

        switch (type)
        {
            case GuildIconItemType.icon:
                onselectEvent = GuildModule.OnSelectIcon;
                break;
            case GuildIconItemType.background:
                onselectEvent = GuildModule.OnSelectBackground;
                break;
        }
    }

    public override void UpdateCell(CellViewsHolder holder, object data)
    {
        iconId = (int)data;
        iconImg.sprite = Singleton<Utility>.Ins.GetSpriteByID(iconId);

        int currentId = 0;
        switch (type)
        {
            case GuildIconItemType.icon:
                currentId = SelectGuildIconDialog.Ins.GetCurrentIcon();
                break;
            case GuildIconItemType.background:
                currentId = SelectGuildIconDialog.Ins.GetCurrentBackground();
                break;
        }
        // Cells with a selection marker toggle it, and cells without one tint the background
        // instead: id 5 while 5 is current gets selectedColor, and any other id gets white.
        if (goSelect != null)
        {
            goSelect.SetActive(currentId == iconId);
        }
        else
        {
            bgImg.color = (currentId == iconId) ? selectedColor : Color.white;
        }
    }

    private void OnEnable()
    {
        onselectEvent.Register(OnSelectItem);
    }

    private void OnDisable()
    {
        onselectEvent.Remove(OnSelectItem);
    }

    public void OnClick()
    {
        onselectEvent.Trigger(iconId);
    }

    private void OnSelectItem(ClientEvent e, params object[] args)
    {
        int currentId = (int)args[0];
        if(goSelect!=null)
        {
            goSelect.SetActive(currentId == iconId);
        }
        else
        {
            bgImg.color = (currentId == iconId) ? selectedColor : Color.white;
        }
    }
}
