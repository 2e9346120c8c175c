/*
 * Shows one dealt card. Init sets its icon and the new badge, which appears when the owned total
 * is exactly 1; because InitReward adds the trim before dealing, that means the first copy. Flip
 * runs once, whether from a click or from Continue, and IsFlip reports it to DrawCardDialog.
 */
using UnityEngine;
using GameClient;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    public class DrawCardItem : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private Animation ani;
        [SerializeField]
        private Image imgIcon;
        [SerializeField]
        private GameObject goNew;

        private int cardID;

        private bool isFlip = false;

        public bool IsFlip => isFlip;
        private bool isRare;

        public void Init(int id, bool isRare)
        {
            cardID = id;
            imgIcon.sprite = Client.Ins.Home.GetTrimData(cardID).GetResourceSprite(0, false);
            imgIcon.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(imgIcon.sprite, new Vector2(200, 200));
            this.isRare = isRare;
            var isNew = Client.Ins.Home.GetTrimBagInfo(cardID).TotalNum == 1;
            goNew.GetComponent<Image>().enabled = isNew;
        }

        public void Flip()
        {
            if (isFlip)
            {
                return;
            }

            // Rare cards use a different sound and the "TurnOverLegend" clip.
            AudioManager.Ins.SfxPlayer.Play(isRare ? "Audio/no_crit" : "Audio/OpenCard");
            isFlip = true;
            ani.Play(isRare ? "TurnOverLegend" : "TurnOver");
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Flip();
        }
    }
}
