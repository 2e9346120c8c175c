/*
 * Activity tab for the card draw event. Each Refresh slides the illustration panel down into place
 * and fills the rare and ordinary image slots from the activity's ID lists. The go button returns
 * to the main dialog group and opens the draw dialog, and the illustrate button opens a separate
 * dialog.
 */
using UnityEngine;
using DG.Tweening;
using GameClient;

namespace UI
{
    public class DrawCardActivityPrefab : ActivityPrefab
    {
        public UnityEngine.UI.Image[] imgRares;
        public UnityEngine.UI.Image[] imgOrdinarys;

        public Transform trIllustrate;

        /// <summary>
        /// Resting y of the illustration, captured once in Awake so that every refresh animates
        /// back to the same spot.
        /// </summary>
        private float illustrateY;

        private void Awake()
        {
            illustrateY = trIllustrate.localPosition.y;
        }

        public override void Refresh()
        {
            base.Refresh();

            // Starts 150 units above rest and tweens down over 0.4 seconds.
            trIllustrate.SetLocalPositionY(illustrateY + 150f);
            trIllustrate.DOLocalMoveY(illustrateY, 0.4f);

            InitData();
        }

        private void InitData()
        {
            int index = 0;
            foreach (var item in imgRares)
            {
                // Slot i takes WishID[i], so WishID needs at least as many entries as imgRares has
                // images; each sprite is fitted within 130 by 130.
                item.sprite = Client.Ins.Home.GetTrimData(Client.Ins.Activity.WishID[index]).GetResourceSprite();
                item.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(item.sprite, new Vector2(130f, 130f));
                index++;
            }

            index = 0;
            foreach (var item in imgOrdinarys)
            {
                item.sprite = Client.Ins.Home.GetTrimData(Client.Ins.Activity.OrdinaryID[index]).GetResourceSprite();
                item.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(item.sprite, new Vector2(130f, 130f));
                index++;
            }
        }

        public void OnBtnGoClick()
        {
            ModMenu.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
            HotUpdateUIManager.ShowUIDialog("DrawCardDialog");
        }

        public void OnBtnIllustrateClick()
        {
            HotUpdateUIManager.ShowUIDialog("DrawCardIllustrateDialog");
        }
    }
}
