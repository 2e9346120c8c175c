/*
 * Lets the player pick one wish item from the activity's wish list and stores the choice as an
 * index into that list. OnUIShow builds one DrawCardWishItem row per wish ID, highlights the row
 * matching the saved index and shows the saved item as a large preview. A row click calls
 * OnSelect, which updates the preview and enables the OK button. OnBtnOkClick then writes the
 * chosen item's position back to SelectWishIndex and closes through the popup-close effect.
 */
using System;
using System.Collections.Generic;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class DrawCardWishDialog : UIBehaviour
    {
        [SerializeField] private Image imgMask;
        [SerializeField] private Transform trContent;
        [SerializeField] private Transform trTrimContent;
        [SerializeField] private Transform prefabItem;
        [SerializeField] private Image imgSelect;
        [SerializeField] private Button btnOk;

        /// <summary>
        /// Item currently shown in the preview; stays null until a saved index exists or a row is
        /// clicked, and OK does nothing while it is null.
        /// </summary>
        private TrimData selectData;
        public static void Show()
        {
            UIMod<ModMenu>.Ins.OverlayHotFix(new[] { "DrawCardWishDialog" }, 3);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            List<TrimData> rare = GetRare();
            // Rows come from WishID in the same order, so n equals the row's index in WishID and
            // can be compared with SelectWishIndex directly.
            int n = 0;
            foreach (var trimData in rare)
            {
                Transform item = Instantiate(prefabItem, trTrimContent);
                DrawCardWishItem script = item.GetComponent<DrawCardWishItem>();
                script.UpdateItem(trimData);
                script.OnClick += OnSelect;
                item.gameObject.SetActive(true);
                if (Client.Ins.Activity.SelectWishIndex == n)
                {
                    script.Select();
                }
                n++;
            }

            Singleton<FX.EffectManager>.Ins.PopupDialogShow(trContent, imgMask, null);

            // SelectWishIndex of -1 or lower means nothing is chosen yet, so OK starts greyed and
            // the preview is left empty.
            bool select = Client.Ins.Activity.SelectWishIndex > -1;
            UGUIGrey.SetBtnDisableGrey(btnOk, select);
            btnOk.GetComponentInChildren<BetterOutline>().enabled = select;
            if (select)
            {
                var activity = Client.Ins.Activity;
                selectData = Client.Ins.Home.GetTrimData(activity.WishID[activity.SelectWishIndex]);
                imgSelect.sprite = selectData.GetResourceSprite();
                // The preview fits inside a 250 by 250 box.
                imgSelect.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgSelect.sprite, new Vector2(250, 250));
            }
        }

        /// <summary>
        /// Looks up the TrimData for every ID in WishID, keeping the list's order and any
        /// duplicates.
        /// </summary>
        private List<TrimData> GetRare()
        {
            List<TrimData> res = new List<TrimData>();
            foreach (var id in Client.Ins.Activity.WishID)
            {
                TrimData trimData = Client.Ins.Home.GetTrimData(id);
                res.Add(trimData);
            }

            return res;
        }

        public void OnBtnClose()
        {
            Close();
        }

        void Close()
        {
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(trContent, imgMask, () =>
            {
                UIMod<ModMenu>.Ins.Back();
            });
        }

        /// <summary>
        /// Clears the highlight on every row. The clicked row raises OnClick before calling its own
        /// Select, so its highlight is turned back on after this loop runs.
        /// </summary>
        void OnSelect(TrimData data)
        {
            UGUIGrey.SetBtnDisableGrey(btnOk, true);
            btnOk.GetComponentInChildren<BetterOutline>().enabled = true;
            selectData = data;
            imgSelect.sprite = data.GetResourceSprite();
            imgSelect.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgSelect.sprite, new Vector2(250, 250));
            var items = trTrimContent.GetComponentsInChildren<DrawCardWishItem>();
            foreach (var drawCardWishItem in items)
            {
                drawCardWishItem.goSelect.SetActive(false);
            }
        }

        public void OnBtnOkClick()
        {
            if (selectData != null)
            {
                var activity = Client.Ins.Activity;
                // Stores the position of the chosen ID in WishID. If that ID appears more than
                // once, the first position is stored.
                activity.SelectWishIndex = activity.WishID.IndexOf(selectData.ID);
                Close();
            }
        }
    }
}
