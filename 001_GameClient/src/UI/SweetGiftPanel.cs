/*
 * Lets the player fill a limited set of gift slots with material items and save them to the
 * server. InitUI runs once: it shows the player's profile, binds the material list to the layout
 * and drag icons, registers for SweetGiftEvent, and loads the current gifts. Drag handlers call
 * AddGiftItem, ChangeGiftItem and RemoveGiftAtIndex, which edit the local _infos list and redraw
 * the slots. OnClickSend and ClearGift send that list through SetMyGift, using the sweet id and
 * day stored from the last successful load.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using GameClient;
using Google.Protobuf.Collections;
using NaughtyAttributes;
using OSA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace UI
{
    public class SweetGiftPanel : SweetBaseHelpPanel
    {
        public Image Heard;
        public Text TxtName;
        public Text TxtLevel;
        public Text TxtVip;
        public GameObject VIP;
        [ReorderableList] public SweetApplyItemUI[] Gifts;
        public SimpleScroller BaseItemScroll;
        public Button BtnCon;
        public Transform TrDragIcons;
        public GameObject[] ObjDrag;
        public GameObject LayoutContent;

        /// <summary>
        /// The local draft of gifts. Each entry maps by position to the slot Gifts[i], and the
        /// count never exceeds Gifts.Length through AddGiftItem.
        /// </summary>
        private List<SweetGiftInfo> _infos = new List<SweetGiftInfo>();
        /// <summary>
        /// _sweetId and _day are copied from SweetInvention only when GetMyGift succeeds, and they
        /// are sent back with every save.
        /// </summary>
        private int _sweetId;
        private int _day;

        public override void InitUI()
        {
            if (!Init)
            {
                Client.Ins.Player.Me.LoadAvatar(Heard);
                TxtName.text = Client.Ins.Player.Me.Name;
                TxtLevel.text = string.Format("Lv.{0}", Client.Ins.Experience.NowLevel);
                TxtVip.text = string.Format("VIP{0}", Client.Ins.Player.Me.VipLevel.Level);
                VIP.SetActive(Client.Ins.Player.Me.VipLevel.Level > 0);
                // Material items are matched by index to children of LayoutContent and
                // TrDragIcons, so both need at least as many children as there are materials. Each
                // drag icon receives the screen position of its layout slot's first child.
                List<SweetItemData> datas = Client.Ins.SweetInvention.GetItemDataByType(ESweetItemType.Mat);
                for (int i = 0; i < datas.Count; i++)
                {
                    Transform tr = LayoutContent.transform.GetChild(i);
                    tr.GetComponent<SweetHelpBaseItemUILayout>().BindData(datas[i]);
                    TrDragIcons.GetChild(i).GetComponent<SweetHelpDragIcon>().Init(datas[i], tr.GetChild(0).position);
                }

                InventionModule.SweetGiftEvent.Register(OnEvent);
                Init = true;
                // Called directly once so the first load happens without waiting for the event.
                OnEvent();
            }
        }

        private void OnEvent(ClientEvent eve = null, params object[] args)
        {
            // The slots are cleared and redrawn before the request, so stale gifts are not shown
            // while it is pending. They are filled again only if the request succeeds.
            _infos.Clear();
            OnRefreshMyGiftsUI();

            Client.Ins.SweetInvention.GetMyGift((ret) =>
            {
                if (ret)
                {
                    // Every successful reload resets the confirm button to the false state. The
                    // next edit sets it to true.
                    UGUIGrey.SetBtnDisableGrey(BtnCon, false, false);
                    ButtonState(false);

                
                    _sweetId = Client.Ins.SweetInvention.SweetId;
                    _day = Client.Ins.SweetInvention.Day;
                    _infos = Client.Ins.SweetInvention.GiftList();
                    OnRefreshMyGiftsUI();
                }
            });
        }

        public void RemoveGiftAtIndex(int index, SweetGiftInfo info)
        {
            // The remove only happens if the slot still holds that same instance, so a stale index
            // or an already-replaced gift is ignored. The button's flag then reflects whether any
            // gifts remain.
            if (_infos.Count > index && _infos[index] == info)
            {
                _infos.RemoveAt(index);
                OnRefreshMyGiftsUI();
                
                UGUIGrey.SetBtnDisableGrey(BtnCon, _infos.Count != 0, false);
                ButtonState(_infos.Count != 0);
            }
        }

        public void AddGiftItem(SweetItemData data)
        {
            // New gifts only append while a slot is free. The new gift fills the slot at the new
            // last index, for example index 2 when two gifts already exist.
            if (_infos.Count < Gifts.Length)
            {
                SweetGiftInfo info = new SweetGiftInfo(data);
                _infos.Add(info);
                if (_infos.Count <= Gifts.Length)
                {
                    int index = _infos.Count - 1;
                    Gifts[index].InitData(index, info);
                }

                UGUIGrey.SetBtnDisableGrey(BtnCon, true, false);
                ButtonState(true);
            }
        }

        public void ChangeGiftItem(SweetItemData data, int index)
        {
            if (_infos.Count <= Gifts.Length)
            {
                // A slot whose icon is inactive counts as empty. In that case the gift is appended
                // through AddGiftItem, which fills the next free slot rather than necessarily the
                // one at index.
                if (!Gifts[index].Icon.gameObject.activeSelf)
                {
                    AddGiftItem(data);
                }
                else
                {
                    SweetGiftInfo info = new SweetGiftInfo(data);
                    _infos[index] = info;
                    Gifts[index].InitData(index, info);


                    UGUIGrey.SetBtnDisableGrey(BtnCon, true, false);
                    ButtonState(true);
                }
            }
        }

        private void OnRefreshMyGiftsUI()
        {
            // Every slot is redrawn. Slots past the end of _infos receive null.
            for (int i = 0; i < Gifts.Length; i++)
            {
                SweetGiftInfo info = _infos.Count > i ? _infos[i] : null;
                Gifts[i].InitData(i, info);
            }
        }

        private void OnDestory()
        {
            InventionModule.SweetGiftEvent.Remove(OnEvent);
        }

        /// <summary>
        /// Unity calls OnDestroy, which forwards to OnDestory to unregister from SweetGiftEvent.
        /// </summary>
        private void OnDestroy()
        {
            OnDestory();
        }

        public void OnClickSend()
        {
            // Advances Guide26 on every send, before the request is made.
            Client.Ins.Guide.Guide26.NextGuide();

            // CheckGiftList turns the draft into the JArray payload. A confirmation tip appears
            // only when the save succeeds.
            JArray jArray = Client.Ins.SweetInvention.CheckGiftList(_infos);

            Client.Ins.SweetInvention.SetMyGift(_sweetId, _day, jArray, (isSuccess) =>
            {
                if (isSuccess)
                {
                    CommonTip.Show(LocalizedUtil.T("HomeDecorate_Save"));
                }
            });
        }

        public void ClearGift()
        {
            // Empties the draft and saves the empty list without a callback. The slot UI is not
            // redrawn here.
            _infos.Clear();
            JArray jArray = Client.Ins.SweetInvention.CheckGiftList(_infos);
            Client.Ins.SweetInvention.SetMyGift(_sweetId, _day, jArray);
        }

        private void ButtonState(bool isGary)
        {
            // The two children of BtnCon are always toggled opposite to each other. Callers pass
            // the same flag they give to SetBtnDisableGrey.
            BtnCon.transform.GetChild(0).gameObject.SetActive(isGary);
            BtnCon.transform.GetChild(1).gameObject.SetActive(!isGary);
        }
    }
}
