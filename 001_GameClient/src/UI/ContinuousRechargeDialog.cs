/*
 * Shows a horizontal strip of recharge reward cards, one for each step from the shop's current
 * recharge index to the last step. Show queues the dialog on the client's dialog queue. OnUIShow
 * caches the layout components and builds the cards. After a card's reward is granted, the card
 * calls Refresh, which removes the first card and either slides in the next one or closes the
 * dialog. OnBtnClose lets the queue move on.
 */
using DG.Tweening;
using FX;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class ContinuousRechargeDialog : SingleUiBehaviour<ContinuousRechargeDialog>
    {
        [SerializeField] 
        private ScrollRect scroll;
        [SerializeField]
        private Transform trContent;
        [SerializeField] 
        private GameObject mask;
        [SerializeField]
        private GameObject prefabCardItem;
        public Transform main;
        public Image imgMask;
        private HorizontalLayoutGroup _horizontalLayoutGroup;
        private ContentSizeFitter _contentSizeFitter;
        public static void Show()
        {
            GameClient.Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod<ModMenu>.Ins.Overlay("UI/ContinuousRecharge/ContinuousRechargeDialog");
            }, GameClient.DialogType.First, "连续充值");
        }

        /// <summary>
        /// True while Refresh has turned horizontal scrolling off for its animation; cards ignore
        /// clicks during that time.
        /// </summary>
        public bool isMoving
        {
            get { return !scroll.horizontal; }
        }

        public bool IsMask
        {
            set { mask.SetActive(value); }
        }

        #region unity lifetime
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            IsMask = false;
            // Cached here because Refresh turns both components off and back on while the strip
            // moves.
            _horizontalLayoutGroup = trContent.GetComponent<HorizontalLayoutGroup>();
            _contentSizeFitter = trContent.GetComponent<ContentSizeFitter>();
            Singleton<EffectManager>.Ins.PopupDialogShow(main.transform,imgMask);
            InitView();
        }

        private void InitView()
        {
            // Old cards are cleared so that reopening does not duplicate them. With
            // CurRechargeIndex 3 and a count of 7, cards for steps 3 to 6 are built; no card is
            // built once the index reaches the count.
            trContent.DestroyAllChildren();

            int startIndex = GameClient.Client.Ins.Shop.CurRechargeIndex;
            for (int i = startIndex; i < GameClient.Client.Ins.Shop.ContinuousRechargeCount; i++)
            {
                GameObject item = Instantiate(prefabCardItem,trContent);
                item.gameObject.SetActive(true);
                item.GetComponent<ContinuousRechargeItem>().SetData(i);
            }
        }

        public void Refresh()
        {
            if (trContent.childCount == 0)
            {
                return;
            }
            Transform item0 = trContent.GetChild(0);
            // Layout is switched off so that the layout group does not reposition children while
            // the tweens below move the first card and the strip.
            _horizontalLayoutGroup.enabled = false;
            _contentSizeFitter.enabled = false;
            scroll.horizontal = false;
            item0.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
            {
                if (trContent.childCount > 1)
                {
                    trContent.GetChild(1).GetComponent<ContinuousRechargeItem>().Refresh();
                    // Slides the strip 349 units left over one second. When the slide ends,
                    // scrolling comes back, x resets to 0, and layout is re-enabled to pack the
                    // remaining cards.
                    trContent.DOLocalMoveX(-349, 1).OnComplete(() =>
                    {
                        scroll.horizontal = true;
                        trContent.SetLocalPositionX(0);
                        _horizontalLayoutGroup.enabled = true;
                        _contentSizeFitter.enabled = true;
                    });
                }
                else
                {
                    OnBtnClose();
                }
                // Runs after the branch, so the first card is removed whether the strip slides or
                // the dialog closes.
                Destroy(item0.gameObject);
            });
        }

        public void OnBtnClose()
        {
            Singleton<EffectManager>.Ins.PopupDialogClose(main.transform,imgMask,()=> {
                UIMod<ModMenu>.Ins.Back();
                // Releases the dialog queue so the next queued dialog can open.
                GameClient.Client.Ins.DialogQueue.TryDequeue();
            });
        }
        #endregion

       
    }
}
