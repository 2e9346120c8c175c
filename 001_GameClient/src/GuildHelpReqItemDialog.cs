/*
 * Popup that lists guild help entries, lets the player pick one, and sends a help request for the
 * chosen entry. Show passes the speed flag and the data list as overlay arguments, and OnUIShow
 * reads them back by position. RefreshUI then spawns one GuildReqItem per entry and selects the
 * first. SelectItem keeps the highlight, name, icons and countdown in step with the chosen entry.
 * OnClickReq sends the request for that entry, running the auto crop collection first when not in
 * speed mode, and on success fires the guild refresh and sent events and closes with the popup
 * animation.
 */
using Coffee.UIExtensions;
using FX;
using GameClient;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class GuildHelpReqItemDialog : SingleUiBehaviour<GuildHelpReqItemDialog>
{
    public Image mask;
    public Transform main;

    [Header("物品")]
    public Transform TransContent;
    public GameObject Prefab_GuildReqItem;
    public Image ImgSelectItem;

    public Image ImgCharacterIcon;
    public CommonCountDownBanner SelectedItemCountDown;

    public Text TxtName;
    public Text TxtBtn;

    /// <summary>
    /// Speed mode blanks the item name, drops the count suffix on the button and skips the auto
    /// crop collection before requesting.
    /// </summary>
    bool isSpeed;
    GuildReqItem currentSelectItem;

    List<GuildHelpData> dataList;
    /// <summary>
    /// Holds each spawned cell in dataList order so SelectItem can toggle every highlight and
    /// RefreshUI can pick the first one.
    /// </summary>
    List<GuildReqItem> ItemList = new List<GuildReqItem>();

    public static void Show(bool speed, List<GuildHelpData> _dataList)
    {
        UIMod<ModMenu>.Ins.Overlay(new string[1] { "UI/Guild/GuildHelpReqItemDialog" }, new object[] {
            speed,
            _dataList
        });
    }
    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // Argument order must match Show: index 0 is the speed flag and index 1 is the list.
        isSpeed = (bool)args[0];
        dataList = args[1] as List<GuildHelpData>;

        EffectManager.Ins.PopupDialogShow(main, mask);
        RefreshUI();
    }

    void RefreshUI()
    {
        foreach (var d in dataList)
        {
            var item = GameObject.Instantiate(Prefab_GuildReqItem, TransContent);
            GuildReqItem dd = item.GetComponent<GuildReqItem>();
            dd.Refresh(d.type, d);
            dd.onSelect += SelectItem;
            ItemList.Add(dd);
        }

        // With an empty list no cell is selected, so currentSelectItem keeps its previous value.
        if (dataList.Count > 0)
        {
            SelectItem(ItemList[0]);
        }

        // Outside speed mode the button shows the per-request count, so a requestCropCountOnce of
        // 3 appends "X3" to the localized text.
        TxtBtn.text = LocalizedUtil.T("UI_ONCLICKAUTOHELP") + (isSpeed ? "" : string.Format("X{0}", Client.Ins.Guild.requestCropCountOnce));
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
    }

    public void OnClickReq()
    {
        if (!isSpeed)
        {
            //一键请求
            Client.Ins.Guild.AutoCollectCropHelp(reward =>
            {
                CommonTip.Show(LocalizedUtil.T("UI_SETBTNINFO"), false);
                Client.Ins.Guild.RequestHelp(currentSelectItem.data, isSpeed, () => {
                    GameClient.Guild.GuildModule.RefreshHelpDialog.Trigger();
                    GameClient.Guild.GuildModule.OnSendHelpRequest.Trigger(currentSelectItem.data.type);
                    Close();
                });
            });
        }
        else
        {
            Client.Ins.Guild.RequestHelp(currentSelectItem.data, isSpeed, () => {
                GameClient.Guild.GuildModule.RefreshHelpDialog.Trigger();
                GameClient.Guild.GuildModule.OnSendHelpRequest.Trigger(currentSelectItem.data.type);
                Close();
            });
        }

       
    }

    public void Close()
    {
        EffectManager.Ins.PopupDialogClose(main, mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();
        });
    }

    public void SelectItem(GuildReqItem item)
    {
        // Reselecting the current cell returns early, so it is not unselected and selected again.
        if (currentSelectItem == item)
            return;

        // Unity's object truth test skips a previous cell that is null or destroyed.
        if (currentSelectItem)
        {
            currentSelectItem.OnUnSelect();
        }

        item.OnSelect();
        currentSelectItem = item;
        if (isSpeed)
        {
            TxtName.text = "";
        }
        else
        {
            TxtName.text = LocalizedUtil.T("ITEM_" + Client.Ins.Item[item.data.itemId].ItemID.ToString());
        }

        foreach (var i in ItemList)
        {
            i.goSelect.SetActive(i == item);
        }

        item.data.LoadIcon(ImgSelectItem);
        // Hidden on every selection and shown again only for an order-speed entry whose character
        // icon is found.
        ImgCharacterIcon.gameObject.SetActive(false);


        if (item.data.type == GuildHelpType.OrderSpeed)
        {
            var icon = Client.Ins.Order.GetCharacterIcon(item.data.gameInfoUid);
            if (icon != null)
            {
                ImgCharacterIcon.sprite = icon;
                ImgCharacterIcon.gameObject.SetActive(true);
            }
        }

        // Restarts the banner countdown toward the selected entry's finish time.
        SelectedItemCountDown.SetEndTime(item.data.finishTime, null);

    }
}
