/*
 * Shows the local player's own leaderboard row, taking name, avatar, frame and VIP from the player
 * profile and only rank and score from the caller.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MyRankMessageItem : MonoBehaviour
    {
        public Sprite[] rankBG;
        public Text rank;
        public Image avatar;
        public Image AvatarFrame;
        public Text name;
        public Text score;
        public GameObject ObjVip;
        public Text TxtVip;

        public void BindDataToMine(int r,int s)
        {
            int rankData = r;
            int scoreData = s;
            Client.Ins.Player.Me.LoadAvatar(avatar);
            Client.Ins.Player.Me.LoadAvatarFrame(AvatarFrame);
            name.text = Client.Ins.Player.Me.Name;
            // A rank of zero or below hides the rank text and forces the score to "0"; ranks of
            // 1000 or more read "999+", e.g. 1500.
            rank.gameObject.SetActive(rankData>0);
            score.text = rankData > 0 ? scoreData.ToString() : "0";
            rank.text = rankData < 1000 ? rankData.ToString() : "999+";
            //设置VIP
            ObjVip.SetActive((int)Client.Ins.Player.Me.VipLevel.Level > 0);
            TxtVip.text = string.Format("VIP{0}", Client.Ins.Player.Me.VipLevel.Level);
        }
    }
}
