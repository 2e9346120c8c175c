/*
 * Reward cell that shows one reward icon, a light effect on ObjLight and the count written as "x"
 * followed by the number.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    public class SevenDailyDisItem : MonoBehaviour
    {
        public Sprite[] CoinDiamondSp;

        public Image ImgReward;
        public GameObject ObjLight;
        public Text TxtNum;

        public void InitUI(int id, int num)
        {
            // Ids 1 and 2 use the first two entries of CoinDiamondSp; any other id gets its sprite
            // by id from Utility.
            switch (id)
            {
                case 1://金币
                    ImgReward.sprite = CoinDiamondSp[0];
                    break;
                case 2://钻石
                    ImgReward.sprite = CoinDiamondSp[1];
                    break;
                default:
                    ImgReward.sprite = Utility.Ins.GetTaskInfoSprite(id);
                    break;
            }

            FX.EffectManager.Ins.LightAction(ObjLight.transform);
            TxtNum.text = "x" + num;
        }
        
        

    }
}
