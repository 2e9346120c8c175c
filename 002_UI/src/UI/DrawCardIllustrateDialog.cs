/*
 * Lists the draw pool. Each wish ID gets an item marked rare under one list, and each OrdinaryID
 * gets an ordinary item under the other, with fixed 91% and 9% labels. Once the popup animation
 * completes, the scroll content is resized to the height of both lists plus 180.
 */
using XUI;
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    public class DrawCardIllustrateDialog : UIBehaviour
    {
        [SerializeField]
        private Image imgMask;
        [SerializeField]
        private Transform trContent;
        [SerializeField]
        private Transform trRareContent;
        [SerializeField]
        private Transform trOrdinaryContent;
        [SerializeField]
        private GameObject prefabItem;
        [SerializeField]
        private RectTransform trTrimContent;

        [SerializeField]
        private Text txtOrdinary;
        [SerializeField]
        private Text txtRare;

        public static void Show()
        {
            UIMod.Ins.OverlayHotFix($"DrawCardIllustrateDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            InitView();
            txtOrdinary.text = LocalizedUtil.T("DrawCardIllustrateDialog_TxtOrdinary", "91%");
            txtRare.text = LocalizedUtil.T("DrawCardIllustrateDialog_txtRare", "9%");
            FX.EffectManager.Ins.PopupDialogShow(trContent, imgMask, () =>
            {
                // Read inside the popup completion callback. The content width is kept and only
                // the height changes.
                var h = trRareContent.rectTransform().rect.height + trOrdinaryContent.rectTransform().rect.height + 180;
                var r = trTrimContent.rect;
                trTrimContent.sizeDelta = new Vector2(r.width, h);
            });
        }

        public void OnBtnClose()
        {
            FX.EffectManager.Ins.PopupDialogClose(trContent, imgMask, () =>
            {
                UIMod.Ins.Back(true);
            });
        }

        private void InitView()
        {
            var activity = Client.Ins.Activity;
            // Items are instantiated on every show, into the content already under each list.
            foreach (var item in activity.WishID)
            {
                var go = Instantiate(prefabItem, trRareContent);
                go.SetActive(true);
                go.GetComponent<DrawCardIllustrateItem>().UpdateItem(item, true);
            }
            foreach (var item in activity.OrdinaryID)
            {
                var go = Instantiate(prefabItem, trOrdinaryContent);
                go.SetActive(true);
                go.GetComponent<DrawCardIllustrateItem>().UpdateItem(item, false);
            }
        }
    }
}
