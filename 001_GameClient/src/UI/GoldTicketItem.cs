/*
 * Fills one reward row with the icon for a reward id and its amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class GoldTicketItem : MonoBehaviour {
        public Image Icon;
        public Text Amount;

        /// <summary>
        /// Integer division by 100 picks the ids whose prefix is 8099 (for example 809912 / 100 =
        /// 8099), and only those are mapped through TokenChangeType; all other ids pass through
        /// unchanged.
        /// </summary>
        public int ChangeTokenToNext(int rewardId) {
            if ((rewardId / 100) == 8099) {
                return GameClient.Client.Ins.MergeForest.TokenChangeType(rewardId);
            }
            return rewardId;
        }
        public void RecoveryView(int id,int amount) {
            Icon.sprite = Singleton<GameClient.Utility>.Ins.GetSpriteByID(ChangeTokenToNext(id));
            // The scale is set before SetNativeSize, which resizes the rect but leaves this 0.7
            // scale in place.
            Icon.transform.localScale = new Vector3(0.7f,0.7f,1f);
            Icon.SetNativeSize();
            Amount.text = amount.ToString(); 
        }
    }
}
