/*
 * One slot of the buy dialog. It shows an item's icon and missing count, and exposes price as the
 * item's DPrice times that count for the dialog to sum.
 */
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BuyFoodMaterialItem : MonoBehaviour
    {
        public Image img_Light, img_FoodMaterial;
        public Text txt_FoodNum;
        private int bagItemID;
        private int lackNum;
        ItemData buyItemData;
        [HideInInspector] public int price;

        public void Init(int bagItemID, int lackNum)
        {
            this.bagItemID = bagItemID;
            this.lackNum = lackNum;
            buyItemData = Client.Ins.Item[bagItemID];
            price = buyItemData.DPrice * lackNum;
            txt_FoodNum.text = lackNum.ToString();
            // FastBeyond360 lets the -360 target make a full turn. The linear 8s turn loops
            // forever.
            img_Light.transform.DOLocalRotate(new Vector3(0, 0, -360), 8, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear).SetLoops(-1);
            img_FoodMaterial.sprite = Utility.Ins.GetSpriteByID(buyItemData.ItemID);
            img_FoodMaterial.SetNativeSize();
        }
    }
}
