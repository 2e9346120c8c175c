/*
 * Draws one wanted gift in a friend row, in one of four states. A null gift hides both images. An
 * unsent gift is greyed when the player does not have it. A gift this player sent shows Cleave in
 * full colour. A gift someone else sent is greyed without Cleave.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetFriendWantUI : MonoBehaviour
    {
        public Image Icon;

        public Image Cleave;

        public void InitUI(SweetGiftInfo data)
        {
            if (data == null)
            {
                Icon.gameObject.SetActive(false);
                Cleave.gameObject.SetActive(false);
                return;
            }
            Icon.gameObject.SetActive(true);
            Cleave.gameObject.SetActive(false);
            data.Data.LoadIcon(Icon);
            if (!data.Send)
            {
                UGUIGrey.SetGreyMaterail(Icon, !Client.Ins.SweetInvention.IsHaveGift(data.ID));
                return;
            }

            // GiveId is compared with the local player's ID to tell the player's own gifts from
            // other senders' gifts.
            if (data.GiveId == Client.Ins.Player.Me.ID)
            {
                Cleave.gameObject.SetActive(true);
                UGUIGrey.SetGreyMaterail(Icon, false);
                return;
            }
            Cleave.gameObject.SetActive(false);
            UGUIGrey.SetGreyMaterail(Icon, true);
        }
    }
}
