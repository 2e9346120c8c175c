/*
 * Wraps one bag entry, either a trim or a decorate item, for the sell board. It records how many
 * copies may be sold and how many the player has picked. `ChangeChooseNum` keeps
 * `HomeDecorateSellBoard`'s pending sell list, expected earnings and scroller in step with the
 * picked count. The `<` and `>` operators order entries: VIP first, then normal, then those with
 * nothing to sell. Within each group, decorate items come before trims.
 */
using GameClient;
using UnityEngine;
using XUI;
using UnityEngine.UI;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;

namespace UI
{
    public class DecorateSellInfo
    {
        /// <summary>
        /// Selects which field pair is filled. Trim entries use `TrimBagInfo`/`TrimData`, decorate
        /// entries use `DecorateBagInfo`/`DecorateData`, and the other pair stays null.
        /// </summary>
        public bool isTrim;
        public TrimBagInfo TrimBagInfo;
        public TrimData TrimData;
        public DecorateItemBagInfo DecorateBagInfo;
        public DecorateItemData DecorateData;
        public int CanSellNum;
        /// <summary>
        /// Starts at 0 and changes only through `ChangeChooseNum`.
        /// </summary>
        public int ChooseNum;

        public SellType sellType;  //注意当出售数量为0时同样进入此菜单

        public DecorateSellInfo(TrimBagInfo trimBagInfo)
        {
            isTrim = true;
            TrimBagInfo = trimBagInfo;
            TrimData = Client.Ins.Home.GetTrimData(TrimBagInfo.TrimID);
            // When no copy is placed, one copy is held back. For example, `TotalNum` 5 with
            // `LeftNum` 5 gives `CanSellNum` 4, while `LeftNum` 3 gives 3. An entry with a single
            // unplaced copy gives 0.
            if (TrimBagInfo.LeftNum == TrimBagInfo.TotalNum)
            {
                //已到达客户端显示的持有最大量(此处定义最大量是除装饰业所在位置剩余1个)
                CanSellNum = TrimBagInfo.TotalNum - 1;
            }
            else
            {
                CanSellNum = TrimBagInfo.LeftNum;
            }
            ChooseNum = 0;
        }

        public DecorateSellInfo(DecorateItemBagInfo decorateBagInfo)
        {
            isTrim = false;
            DecorateBagInfo = decorateBagInfo;
            DecorateData = Client.Ins.Home.GetDecorateItemData(decorateBagInfo.DecorateItemID);
            if (DecorateBagInfo.LeftNum == DecorateBagInfo.TotalNum)
            {
                //已到达客户端显示的持有最大量(此处定义最大量是除装饰业所在位置剩余1个)
                CanSellNum = DecorateBagInfo.TotalNum - 1;
            }
            else
            {
                CanSellNum = DecorateBagInfo.LeftNum;
            }
            ChooseNum = 0;
        }

        public int GetBagTotalNum()
        {
            return isTrim ? TrimBagInfo.TotalNum : DecorateBagInfo.TotalNum;
        }

        public void ChangeChooseNum(int num)
        {
            // An unchanged count returns before any board refresh.
            if (num == ChooseNum)
            {
                Debug.Log("没有改动");
                return;
            }

            int singlePrice = (int)(isTrim ? TrimData.SellPrice : DecorateData.SellPrice);
            // The delta is signed. For example, going from 2 to 5 at price 10 adds 30, and going
            // from 5 to 0 gives -50.
            int deltaPrice = (num - ChooseNum) * singlePrice;
            // The list changes only when the count crosses zero, so an entry is added once and
            // removed once regardless of the steps in between.
            if (ChooseNum == 0 && num > 0)
            {
                //数量由0增加 > 加入待出售列表
                HomeDecorateSellBoard.Ins.AddToSellList(this);
            }
            if (ChooseNum > 0 && num == 0)
            {
                //数量由大于0减到0 > 从待出售列表中撤出这个结构
                HomeDecorateSellBoard.Ins.RemoveFromSellList(this);
            }

            // Set before the refreshes so the board reads the new count.
            ChooseNum = num;

            //刷新 预计获得货币
            HomeDecorateSellBoard.Ins.RefreshSellDiscribe(deltaPrice);

            //刷新滚动板左侧 出售数量显示
            HomeDecorateSellBoard.Ins.RefreshScroller();
        }

        /// <summary>
        /// A lower sort condition comes first. On a tie, only a decorate item before a trim counts
        /// as smaller, so two entries of the same kind compare false both ways.
        /// </summary>
        public static bool operator <(DecorateSellInfo info1, DecorateSellInfo info2)
        {
            int cond1 = info1.GetFirstSortCondition();
            int cond2 = info2.GetFirstSortCondition();

            if (cond1 == cond2)
            {
                //同个都在开头的地方但 一个是fix，一个是trim
                return !info1.isTrim && info2.isTrim;

            }
            return cond1 < cond2;
        }
        public static bool operator >(DecorateSellInfo info1, DecorateSellInfo info2)
        {
            int cond1 = info1.GetFirstSortCondition();
            int cond2 = info2.GetFirstSortCondition();

            if (cond1 == cond2)
            {
                //同个都在开头的地方但 一个是fix，一个是trim
                return info1.isTrim && !info2.isTrim;
            }
            return cond1 > cond2;
        }

        /// <summary>
        /// The checks run in this order, so an entry with `CanSellNum` 0 gets 2 even if it is VIP.
        /// Otherwise VIP gives 0 and the rest give 1.
        /// </summary>
        public int GetFirstSortCondition()
        {
            if (CanSellNum == 0)
            {
                return 2;
            }
            else if (isTrim ? TrimData.IsVIP > 0 : DecorateData.IsVIP > 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
