/*
 * Handles a token piece on the merge board. A max-level token can be turned into a human
 * character; after that, tokens get a collect bubble that pays Level * 3 coins and removes them.
 * TokenToHuman records the unlock in HumanOwned, the book and the sprite map, creates the hero
 * through CreateHero, then fires EventOnChangeTokenToCoin, which each registered token handles in
 * ChangeToCoin. The collectable state lives in CanCollect and is persisted through
 * TokenCanCollect, so AfterItemLoadData can bring the bubble back.
 */
using GameClient;
using System;
using UI;
using UnityEngine;
using XPlugin;
namespace Game
{
    public class HumanToken : BaseGoods
    {

        /// <summary>
        /// Whether this token currently offers the coin bubble; LoadData_New restores it from
        /// goodsInfo.
        /// </summary>
        public bool CanCollect;
        /// <summary>
        /// Keeps RegistEvent from adding handlers twice, since both Init and OnEnable call it.
        /// </summary>
        private bool hasRegist;

        public override void Init(Item item)
        {
            base.Init(item);
            RegistEvent();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RegistEvent();
        }

        protected override void OnDisable()
        {
            // Handlers are removed only if they were registered, and the flag is reset so OnEnable
            // can register them again.
            if (hasRegist)
            {
                hasRegist = false;
                MergeForestGameModule.EventOnChangeTokenToCoin?.Remove(ChangeToCoin);
                MergeForestGameModule.EventIsCanChangeTokenToCoin?.Remove(AddCollectTokenTipsInArea);
            }
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();

            if (CanCollect)
            {
                AddCollectTokenTips();
            }
        }
        public void RegistEvent()
        {
            if (!hasRegist)
            {
                hasRegist = true;

                MergeForestGameModule.EventOnChangeTokenToCoin?.Register(ChangeToCoin);
                MergeForestGameModule.EventIsCanChangeTokenToCoin?.Register(AddCollectTokenTipsInArea);
            }
        }

        private void AddCollectTokenTipsInArea(ClientEvent clientEvent, object[] args)
        {
            // Acts only on tokens already marked collectable that are neither in a fogged area nor
            // on a blocked cell.
            if (CanCollect && !goodsInfo.IsFogAreaLock && !item.gameItemInfo.CurrentGridItem.IsBlock)//显示收集气泡
            {
                Singleton<Utility>.Ins.Delay(() =>
                {
                    // Skips when a collect tip already exists, so a repeated event does not open a
                    // second bubble.
                    if (item.mHUDDisplay.collectTips)//防止多次弹出气泡
                    {
                        return;
                    }

                    CanCollect = true;
                    // Example: a level 4 token shows and pays 4 * 3 = 12 coins. The second
                    // callback sets the sprite's alpha to 0.7.
                    item.mHUDDisplay.InitCollectTips(item, item.transform, item.gameItemInfo.Level * 3, item._spriteRenderer.sortingOrder, () =>
                      {
                          OnClearData(item.gameItemInfo.Level * 3);
                      }, () => { item._spriteRenderer.color = new Color(1, 1, 1, 0.7f); });
                }, 0.5f);
            }
        }

        public void AddCollectTokenTips()
        {
            // Shows the same bubble as the event handler, but at once and without first requiring
            // CanCollect.
            if (!goodsInfo.IsFogAreaLock && !item.gameItemInfo.CurrentGridItem.IsBlock)
            {
                CanCollect = true;
                //显示收集气泡300%
                item.mHUDDisplay.InitCollectTips(item, item.transform, item.gameItemInfo.Level * 3, item._spriteRenderer.sortingOrder, () =>
                {
                    OnClearData(item.gameItemInfo.Level * 3);
                }, () => { item._spriteRenderer.color = new Color(1, 1, 1, 0.7f); });
            }
        }

        /// <summary>
        /// 代币转换为人物
        /// </summary>
        /// <param name="selectedItem">转换的代币Item</param>
        public void TokenToHuman(Item selectedItem, GridItem gridItem)
        {
            // Nothing happens unless the selected token is at its max level.
            if (selectedItem.gameItemInfo.Level == selectedItem.maxLevel)//第一个到达max区域时，
            {
                int id = (int)selectedItem.gameItemInfo.Type;

                //找到对应的index
                var humanTokenData = Client.Ins.MergeForest.TokenHumanDatas;
                int index = -1;
                // Finds the TokenHumanDatas entry whose tokenID equals the token's type; if none
                // matches, an error is logged and the method returns before any state changes.
                for (int i = 0; i < humanTokenData.Count; i++)
                {
                    if (humanTokenData[i].tokenID == id)
                    {
                        index = i;
                        break;
                    }
                }

                if (index == -1)
                {
                    Debug.LogError("[无法找的对应索引]");
                    return;
                }

                // If the cell is empty, it is pointed at the token before the token is cleared
                // below.
                if (gridItem.gridInfo.CurrentItem == null)
                    gridItem.gridInfo.CurrentItem = selectedItem;

                // Marks the human at the token's index as unlocked and saves MergeForest before
                // the map and task events fire.
                Client.Ins.MergeForest.HumanOwned[index] = 1;//进行解锁，并保存相关数据
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                MapLockCondModule.MapLockCondEvent.Trigger();//触发任务达成
                Client.Ins.SpriteMap.RefreshSpriteMap(null, humanTokenData[index].HumanID, SpriteMapUnLockItemsType.Human);

                TaskEvent.EventOnCreatPiece.Trigger(humanTokenData[index].HumanID);
                TaskEvent.PieceUnlocked.Trigger(humanTokenData[index].tokenID);
                TaskEvent.PieceUnlocked.Trigger(humanTokenData[index].HumanID);
                // Slot 4 is the one CreateHero sets for FrogPrinceToken.
                if (Client.Ins.MergeForest.HumanOwned[4] == 1)
                {
                    TaskEvent.EventCompleteFlogSpecial?.Trigger();
                }

                int goodsId = humanTokenData[index].HumanID;
                Client.Ins.Book.SaveHadGoodsID(goodsId);//将人物解锁到指南里面
                // For the last slot only an error is logged. Otherwise the next token's book entry
                // is saved as its tokenID followed by "01"; for example, tokenID 12 gives 1201.
                if (index + 1 >= Client.Ins.MergeForest.HumanOwnedCount)
                {
                    Debug.LogError("人物已全部解锁！");
                }
                else
                {
                    int allHumanGoodsId = humanTokenData[index + 1].tokenID;
                    Client.Ins.Book.SaveHadGoodsID(int.Parse(allHumanGoodsId.ToString() + "0" + 1.ToString()));
                }

                // The hero type is read from this component's item before selectedItem is cleared
                // and despawned.
                var currentType = item.gameItemInfo.Type;
                selectedItem.ClearGridData();
                selectedItem.ClearSelfData();
                selectedItem.DespawnItem();

                // The hero appears on the same grid cell; every registered token is then told to
                // become collectable, and the game is saved.
                CreateHero(currentType, gridItem);
                Debug.Log("change to coin");
                MergeForestGameModule.EventOnChangeTokenToCoin?.Trigger();
                Client.Ins.SaveLocalGameData();
            }
        }

        /// <summary>
        /// 创建人物Item
        /// </summary>
        private void CreateHero(MergeForestItemType type, GridItem gridItem)
        {
            // Each token type maps to a human type, a fixed creation level and a HumanOwned slot.
            // Any other type creates nothing but still saves and fires EventOnMerge2.
            switch (type)
            {
                case MergeForestItemType.PinocchioToken:
                    Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.Pinocchio, 4, gridItem, gridItem.transform.position, false);
                    Client.Ins.MergeForest.HumanOwned[1] = 1;
                    Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Pinocchio);
                    break;
                case MergeForestItemType.MermaidToken:
                    Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.Mermaid, 7, gridItem, gridItem.transform.position, false);
                    Client.Ins.MergeForest.HumanOwned[2] = 1;
                    Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Mermaid);
                    break;
                case MergeForestItemType.CinderellaToken:
                    Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.Cinderella, 8, gridItem, gridItem.transform.position, false);
                    Client.Ins.MergeForest.HumanOwned[3] = 1; ;
                    Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Cinderella);
                    break;
                case MergeForestItemType.FrogPrinceToken:
                    Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.FrogPrince, 8, gridItem, gridItem.transform.position, false);
                    Client.Ins.MergeForest.HumanOwned[4] = 1;
                    Client.Ins.Player.GetNewAvatar(AvatarID2Enum.Frog);
                    break;
                default:
                    break;
            }
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            TaskEvent.EventOnMerge2.Trigger(type);
        }

        /// <summary>
        /// 转换金币
        /// </summary>
        private void ChangeToCoin(ClientEvent clientEvent, object[] args)
        {
            // Locked, fogged or blocked tokens ignore the event and stay as they are.
            if (goodsInfo.IsLock || goodsInfo.IsFogAreaLock || item.gameItemInfo.CurrentGridItem.IsBlock)
            {
                return;
            }
            // Skips items whose goods component is not a HumanToken.
            if (item.goods is not HumanToken)
            {
                return;
            }
            Debug.Log(item.gameItemInfo.Type.ToString() + $"    type== ");
            item.mHUDDisplay.InitCollectTips(item, item.transform, item.gameItemInfo.Level * 3, item._spriteRenderer.sortingOrder, () =>
            {
                OnClearData(item.gameItemInfo.Level * 3);
            }, () => { item._spriteRenderer.color = new Color(1, 1, 1, 0.7f); });
            // Sets the persisted flag as well as CanCollect, so the collectable state survives
            // saving and reloading.
            goodsInfo.TokenCanCollect = true;
            CanCollect = true;
        }
        private void OnClearData(int coinCount)
        {
            // Pays the coins with a fly animation from the token, then removes the token from the
            // grid, the UID map and the scene before saving.
            Client.Ins.Player.AddCoinFly(coinCount,
                                         item.transform != null,
                                         item.transform,
                                         true);

            item.ClearGridData();
            item.ClearSelfData();//需要刷新item自身的数据

            Singleton<GameManager>.Ins.ItemUIDMaps.Remove(item.gameItemInfo.UID);
            item.DespawnItem();

            CanCollect = false;
            Client.Ins.SaveLocalGameData();
        }
        public override void LoadData_New()
        {
            base.LoadData_New();
            // AfterItemLoadData uses this restored flag to show the bubble again.
            CanCollect = goodsInfo.TokenCanCollect;
        }
    }
    /// <summary>
    /// Persists TokenCanCollect as a 0/1 integer under the key token in JSON, and as a boolean in
    /// the protobuf good.
    /// </summary>
    public class HumanTokenGoodsInfo : GoodsInfo
    {
        public HumanTokenGoodsInfo() { }
        public HumanTokenGoodsInfo(int id) : base(id) { }
        public override void InitData(XPlugin.Data.Json.JObject json)
        {
            base.InitData(json);
            TokenCanCollect = json["token"].OptInt() != 0;
        }
        public override void WriteJson(XPlugin.Data.Json.JObject json)
        {
            base.WriteJson(json);
            json["token"] = TokenCanCollect ? 1 : 0;
        }
        public override void WriteProtobuf(Auth.PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);
            pbGood.Token = TokenCanCollect;

        }
    }
}
