/*
 * Describes one mail reward as an ID and a count and delivers it. IDs in the item table are routed
 * by type, and IDs known only to the merge forest become bubble items.
 */
using Auth;
using XPlugin.Data.Json;


namespace GameClient
{
    public class MailRewardInfo
    {
        /// <summary>
        /// 物品ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 物品数量
        /// </summary>
        public int Count = 1;
        public MailRewardInfo(JArray arr)
        {
            ID = arr[0].OptInt();
            // The count from the array replaces the default of 1.
            Count = arr[1].OptInt();
        }

        public void AddCount(int num)
        {
            Count += num;
        }

        public void Recived()
        {
            //判断是否是游戏物品
            ItemData game = Client.Ins.Item[ID];
            // The item table is checked first, so an ID found in both tables is handled as a game
            // item.
            if (game != null)
            {
                // Currencies, stamina and decoration points go straight to their modules. Other
                // table items go to Bag.AddItem, which also stores types it does not list.
                switch (game.ItemType)
                {
                    case ItemType.Gold:
                        Client.Ins.Player.AddCoinFly(Count); break;
                    case ItemType.Diamond:
                        Client.Ins.Player.AddDiamondFly(Count); break;
                    case ItemType.CurrencyKey:
                        Client.Ins.Player.AddRelic(Count); break;
                    case ItemType.Stamina:
                        Client.Ins.Player.AddEnergyFly(Count); break;
                    case ItemType.SubStamina:
                        Client.Ins.SubPlayer.AddEnergy(Count); break;
                    case ItemType.DecoratePoint:
                        Client.Ins.Home.AddExchangePoint(Count); break;
                    default:
                        Client.Ins.Bag.AddItem(ID, Count); break;
                }
            } 
            else
            {
                // An ID in neither table is dropped without a message.
                if(Client.Ins.MergeForest.GetItemDataForStr(ID) != null)
                {
                    Client.Ins.MergeForest.AddBubbleItem(ID, Count);
                }
   
            }


        }

        public bool IsMergeItem()
        {
            return Client.Ins.MergeForest.GetItemDataForStr(ID) != null;
        }


        /// <summary>
        /// True when the ID is in the item table or the merge forest; MailInfo.IsUnknownItem relies
        /// on this.
        /// </summary>
        public bool ExitItem()
        {
            if(Client.Ins.Item[ID] != null)
            {
                return true;
            }
            return Client.Ins.MergeForest.GetItemDataForStr(ID) != null;
        }
    }
}
