/*
 * Arranges the month card panels for either two or three cards. There are three only when
 * MonthCardUsingEnd is true and neither card is open: cards 1 and 2 move to their three-card
 * offsets and card 3 with its content shows. Otherwise cards 1 and 2 spread wider and card 3
 * hides. MonthCardDialog calls Refresh when shown and on every Fresh.
 */
using UnityEngine;
using GameClient;

namespace UI
{
    public class MonthCardLayout : MonoBehaviour
    {
        public Transform Card1;
        public Transform Card2;
        public Transform Card3;

        public Transform Content1;
        public Transform Content2;
        public Transform Content3;

        bool isThree;
        public void Refresh()
        {
            var sp = Client.Ins.Shop;

            isThree = true;
            if (!sp.MonthCardUsingEnd)
            {
                isThree = false;
            }
            if (sp.GetMonthBCardIsOpen() || sp.GetMonthSCardIsOpen())
            {
                isThree = false;
            }
            if (isThree)
            {
                // These fixed offsets leave room on the right for the third card.
                Card1.localPosition = new Vector3(-72, -78);
                Card2.localPosition = new Vector3(551, -78);
                Content1.SetLocalPositionX(-92);
                Content2.SetLocalPositionX(526);
            }
            else
            {
                Card1.localPosition = new Vector3(-297.5f, -83);
                Card2.localPosition = new Vector3(336, -83);
                Content1.SetLocalPositionX(-327);
                Content2.SetLocalPositionX(319);
            }
            Card3.gameObject.SetActive(isThree);
            Content3.gameObject.SetActive(isThree);
        }
    }

}
