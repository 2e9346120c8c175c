/*
 * Shows one raw material in the order dialog. SetRawMaterialImage stores the order item ID and the
 * icon. RefreshNum looks up the bag amount, caches both counts and shows the owned count in green
 * or red next to "/need". IsMaterialAdequate and GetLackNum read only those cached counts, so
 * RefreshNum must run before them. UseRawMaterial takes the needed amount out of the bag.
 * SetItemShowState dims the cell and shows or hides the numbers.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    /// <summary>
    /// 订单弹窗中的原材料显示
    /// </summary>
    public class OrderRawMaterialItem : MonoBehaviour
    {
        /// <summary>
        /// 背景图，用于区分是否可以消耗原材料
        /// </summary>
        public Image img_BG;

        /// <summary>
        /// 原材料贴图
        /// </summary>
        public Image img_RawMaterialIcon;

        public GameObject obj_TextNumLayout;
        /// <summary>
        /// 自动更新布局的组件
        /// </summary>
        public LayoutRefreshAutoSize AutoSize;
        /// <summary>
        /// 原材料绿字显示
        /// </summary>
        public Text txt_NeedNumGreen;//绿字，数字充足
        /// <summary>
        /// 原材料红字显示
        /// </summary>
        public Text txt_NeedNumRed;//红字，数字不足

        /// <summary>
        /// 原材料总数
        /// </summary>
        public Text txt_TotalNum;//原材料总数，自动绿字或红字

        /// <summary>
        /// 物品ID
        /// </summary>
        [HideInInspector]
        public int itemID;
        /// <summary>
        /// 原材料的背包ID
        /// </summary>
        [HideInInspector]
        public int bagItemID;

        /// <summary>
        /// Both counts are 0 until RefreshNum runs, so IsMaterialAdequate returns true before then.
        /// </summary>
        int currentNum;//当前拥有的原材料物品数
        int needNum;//当前需要的原材料数
        /// <summary>
        /// 设置原材料贴图并保存订单中的订单物品ID
        /// </summary>
        /// <param name="ItemID">订单物品ID</param>
        /// <param name="icon">原材料贴图</param>
        public void SetRawMaterialImage(int ItemID, Sprite icon)
        {
            itemID = ItemID;
            img_RawMaterialIcon.sprite = icon;
        }

        /// <summary>
        /// 按照背包中的物品ID来刷新自身显示字样与标记
        /// </summary>
        /// <param name="BagItemID">背包中的物品ID</param>
        /// <param name="NeedNum">需要的数量</param>
        public void RefreshNum(int BagItemID, int NeedNum)
        {
            bagItemID = BagItemID;
            needNum = NeedNum;
            // The bag amount is cast to int before it is compared with the needed count.
            currentNum =(int) Client.Ins.Bag.AcquireItemInfo(bagItemID).Amount;//根据物品ID获取当前拥有的原材料数量
            // Having exactly enough counts as enough. For example, owning 3 of 5 shows a red "3"
            // followed by "/5".
            if (currentNum >= needNum)//如果原材料充足，绿字，物品正常
            {
                txt_NeedNumGreen.gameObject.SetActive(true);
                txt_NeedNumRed.gameObject.SetActive(false);
                txt_NeedNumGreen.text = currentNum.ToString();
            }
            else//原材料不够
            {
                txt_NeedNumGreen.gameObject.SetActive(false);
                txt_NeedNumRed.gameObject.SetActive(true);
                txt_NeedNumRed.text = currentNum.ToString();
            }
            txt_TotalNum.text = "/" + needNum.ToString();
            // The layout is refreshed because the shown digits change the text widths.
            AutoSize.RefreshLayout();
        }

        /// <summary>
        /// 根据当前显示的需求数字判断原材料是否充足
        /// </summary>
        public bool IsMaterialAdequate()
        {
            return currentNum >= needNum;
        }

        /// <summary>
        /// 返回当前的欠缺数量
        /// </summary>
        public int GetLackNum()
        {
            // Positive when short, for example 5 needed minus 3 owned gives 2; zero or negative
            // when there is enough.
            return needNum - currentNum;
        }

        /// <summary>
        /// 消耗原来的原材料
        /// </summary>
        public void UseRawMaterial()
        {
            // Looks up the bag entry again and subtracts the full needed amount; it does not check
            // IsMaterialAdequate itself.
            Client.Ins.Bag.AcquireItemInfo(bagItemID).ChangeAmount(-needNum);
        }

        /// <summary>
        /// 根据状态判断原材料物品是否展示
        /// </summary>
        public void SetItemShowState(bool isShowNum)
        {
            // When true, the cell is bright or 60% alpha depending on supply, and the numbers are
            // shown. When false, it is always at 60% alpha and the numbers are hidden.
            if (isShowNum)//订单中点完成时的原材料消耗判断
            {
                //订单充足时高亮显示
                if (IsMaterialAdequate())
                {
                    img_BG.color = Color.white;
                    img_RawMaterialIcon.color = Color.white;
                }
                else//订单不充足时灰度显示
                {
                    img_BG.color = new Color(1f, 1f, 1f, 0.6f);
                    img_RawMaterialIcon.color = new Color(1f, 1f, 1f, 0.6f);
                }
                obj_TextNumLayout.SetActive(true);
            }
            else
            {
                img_BG.color = new Color(1f, 1f, 1f, 0.6f);
                img_RawMaterialIcon.color = new Color(1f, 1f, 1f, 0.6f);
                obj_TextNumLayout.SetActive(false);
            }
        }
    }
}
