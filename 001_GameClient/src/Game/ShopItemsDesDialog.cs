/*
 * Popup that explains one shop item, either as a box with its reward lists or as a plain goods
 * entry with a caption. Show passes the item ID and a from-sub-land flag through the UI overlay,
 * and OnUIShow reads them back in that order. SmoothFollow camera movement stays frozen until
 * OnUIClose, and JudgeGoodsType picks which panel to fill. The box panel joins box rows to reward
 * library rows and builds one entry per box row; the goods panel looks up a caption key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XUI;

namespace Game
{
    public class ShopItemsDesDialog : SingleUiBehaviour<ShopItemsDesDialog>
    {

        public Transform Main;
        public Image Mask;
        private int ShopItemID;

        [Header("宝箱类")]
        public GameObject BoxCon;
        public Text title;
        public GameObject ItemSp;
        public GameObject BoxContent;
        public GameObject ItemsBoxsDesPre;

        [Header("普通商品类")]
        public GameObject ComCon;
        public Text titleFood;
        public Text desFood;
        public GameObject FoodItemSp;
        public GameObject Light;

        public static void Show(int ShopItemID, bool isFromSubLand = false)
        {
            // These two values arrive in OnUIShow as args[0] and args[1], so their order and types
            // must match the casts there.
            UIMod<UI.ModMenu>.Ins.Overlay(new string[] { "UI/ShopItemsDesDialog" }, ShopItemID, isFromSubLand);
        }
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Camera following is switched off while the popup is open; OnUIClose switches it back
            // on.
            if (SmoothFollow.Ins) SmoothFollow.Ins.IsCanMove = false;
            Singleton<FX.EffectManager>.Ins.PopupDialogShow(Main, Mask);
            // The casts assume Show's argument order: an int item ID, then a bool.
            ShopItemID = (int)args[0];

            JudgeGoodsType((bool)args[1]);
            Singleton<UI.AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            if (SmoothFollow.Ins) SmoothFollow.Ins.IsCanMove = true;
        }
        private void JudgeGoodsType(bool isFromSubLand)
        {
            GameClient.GoodsType goodsType = GameClient.GoodsType.Null;

            // Calls from a sub land always use the box layout without reading shop rows. Otherwise
            // every row with this item ID is checked and the last match decides: GoodsType 1 gives
            // enum value 1, and any other value gives 2. With no match the type stays Null and
            // both panels remain hidden.
            if (isFromSubLand)
            {
                goodsType = GameClient.GoodsType.Box;
            }
            else
            {
                List<GameClient.ShopData> getShopDatas = GameClient.Client.Ins.Shop.ShopDatas;
                for (int i = 0; i < getShopDatas.Count; i++)
                {
                    if (getShopDatas[i].ItemID == ShopItemID)
                    {
                        goodsType = (GameClient.GoodsType)(getShopDatas[i].GoodsType == 1 ? 1 : 2);
                    }
                }
            }

            BoxCon.SetActive(false);
            ComCon.SetActive(false);

            switch (goodsType)
            {
                case GameClient.GoodsType.Box:
                    {
                        BoxCon.SetActive(true);
                        InitGoodDesBox();
                        break;
                    }
                case GameClient.GoodsType.ComGoods:
                    {
                        ComCon.SetActive(true);
                        InitGoodDesCom();
                        break;
                    }
                case GameClient.GoodsType.Null:
                default:
                    break;
            }
        }

        private void InitGoodDesBox()
        {
            ItemSp.GetComponent<Image>().sprite = GameClient.Utility.Ins.GetSpriteByID(ShopItemID);
            title.text = LocalizedUtil.T(GameClient.Utility.Ins.GetLocallizedByID(ShopItemID));

            // Every box row whose BoxID equals the item ID becomes one BoxRewardData, in table
            // order.
            List<BoxRewardData> getBoxDatas = new List<BoxRewardData>();
            List<GameClient.BoxData> getBoxData = GameClient.Client.Ins.Box.BoxRewardDatas;

            for (int i = 0; i < getBoxData.Count; i++)
            {
                if (getBoxData[i].BoxID == ShopItemID)
                {
                    BoxRewardData data = new BoxRewardData(getBoxData[i].RewardID, getBoxData[i].NumMin, getBoxData[i].NumMax, getBoxData[i].TitleID, getBoxData[i].TitlePicID);

                    getBoxDatas.Add(data);
                }
            }

            // Parallel lists: getListDatas[i] holds the reward rows whose LibraryID matches
            // getBoxDatas[i]'s library, so a library listed under two box rows is collected twice.
            List<List<GameClient.RewardData>> getListDatas = new List<List<GameClient.RewardData>>();
            List<GameClient.RewardData> getLibrarys = GameClient.Client.Ins.Reward.rewardList;
            for (int i = 0; i < getBoxDatas.Count; i++)
            {
                List<GameClient.RewardData> rewardDatas = new List<GameClient.RewardData>();
                getListDatas.Add(rewardDatas);
            }
            for (int i = 0; i < getBoxDatas.Count; i++)
            {
                for (int j = 0; j < getLibrarys.Count; j++)
                {
                    if (getBoxDatas[i].LibiaryID == getLibrarys[j].LibraryID)
                    {
                        getListDatas[i].Add(getLibrarys[j]);
                    }
                }
            }

            // Entries left from a previous showing are destroyed before the new ones are created,
            // one prefab per box row.
            ClearContent(BoxContent);

            for (int i = 0; i < getListDatas.Count; i++)
            {
                GameObject item = Instantiate(ItemsBoxsDesPre, BoxContent.transform);
                item.transform.GetComponent<ItemsBoxDes>().BindData(getListDatas[i], getBoxDatas[i]);
            }
        }

        private void InitGoodDesCom()
        {
            Singleton<FX.EffectManager>.Ins.LightActionSingle(Light.transform);
            this.titleFood.text = LocalizedUtil.T(GameClient.Utility.Ins.GetLocallizedByID(ShopItemID));
            FoodItemSp.GetComponent<Image>().sprite = GameClient.Utility.Ins.GetSpriteByID(ShopItemID);

            List<GameClient.ShopData> getShopDatas = GameClient.Client.Ins.Shop.ShopDatas;
            // The caption comes from the last matching shop row. With no match it stays 0 and the
            // key becomes SHOP_DESCRIBE_2_0; example: caption 7 reads SHOP_DESCRIBE_2_7.
            int caption = 0;
            for (int i = 0; i < getShopDatas.Count; i++)
            {
                if (getShopDatas[i].ItemID == ShopItemID)
                {
                    caption = getShopDatas[i].CaptionID;
                }
            }

            // A negative caption returns early, leaving desFood with whatever text it had before.
            if (caption < 0)
            {
                return;
            }
            this.desFood.text = LocalizedUtil.T("SHOP_DESCRIBE_2_" + caption.ToString());
        }

        private void ClearContent(GameObject gameObject)
        {
            if (gameObject.transform.childCount <= 0)
            {
                return;
            }
            // Indexing by i while destroying works because Object.Destroy is deferred to the end
            // of the frame, so childCount and the child order do not change during the loop.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject.Destroy(gameObject.transform.GetChild(i).gameObject);
            }
        }

        public void ClickSure()
        {
            ClickClose();
        }

        /// <summary>
        /// Teardown waits for the close animation. In its callback the highlight effect stops, the
        /// UI goes back one level and the close sound plays.
        /// </summary>
        public void ClickClose()
        {
            Singleton<FX.EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Singleton<FX.EffectManager>.Ins.StopLightActionSingle();
                UIMod<UI.ModMenu>.Ins.Back(true);
                Singleton<UI.AudioManager>.Ins.CloseDialogAudioClip();
            });
        }
    }
}
