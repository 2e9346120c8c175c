/*
 * Tab and label components for the home decoration board, plus a grid row that shows sell items.
 * Each tab or label keeps its own index and, when clicked, passes that index to the
 * HomeDecorateBoard singleton. The board then calls SetChooseState on every entry so that only the
 * chosen one shows its selected background. SellItemRoot fills a fixed set of child item views
 * from one list of sell entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
using cfg;
using DG.Tweening;
using Spine.Unity;
using Spine;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;

namespace UI
{
    #region 大页签\小页签类
    public class HomeDecorateFirstTab : MonoBehaviour
    {
        /// <summary>
        /// HomeDecorateBoard.OnUIShow sets this to the tab's position in FirstTabArr. The board
        /// treats index 0 as furniture and casts any other index to TrimClassify.
        /// </summary>
        public int tabIndex;
        public DecorateFirstTabType TabType;

        public GameObject BGChoose;
        public GameObject BGNotChoose;
        public void OnBtnTabClick()
        {
            Debug.Log("选中第" + tabIndex.ToString() + "个页签");
            HomeDecorateBoard.Ins.ChooseFirstTab(tabIndex);
        }
        public void SetChooseState(bool isChoose)
        {
            BGChoose.SetActive(isChoose);
            BGNotChoose.SetActive(!isChoose);
        }
        public GameObject NewTag_Choose;
        public GameObject NewTag_NotChoose;
        /// <summary>
        /// Both the chosen and the not-chosen badge objects follow the same flag, so the badge
        /// state does not depend on the selection state.
        /// </summary>
        public void SetNewTagState(bool hasNewTag)
        {
            NewTag_Choose.SetActive(hasNewTag);
            NewTag_NotChoose.SetActive(hasNewTag);
        }
    }
    //家居界面层级
    public class HomeDecorateSecondLabel : MonoBehaviour
    {
        /// <summary>
        /// HomeDecorateBoard.OnUIShow sets this to the label's position in SecondLabelArr. The
        /// board uses it as the key into its per-label furniture lists.
        /// </summary>
        public int labelIndex;
        public DecorateSecondLabelType TabType;
        public GameObject BGChoose;
        public GameObject BGNotChoose;
        public void OnBtnLabelClick()
        {
            HomeDecorateBoard.Ins.ChooseSecondLabel(labelIndex);
        }
        public void SetChooseState(bool isChoose)
        {
            BGChoose.SetActive(isChoose);
            BGNotChoose.SetActive(!isChoose);
        }
    }
    #endregion

    public class SellItemRoot : OSA.SimpleCellView
    {
        public DecorateSellItem[] cellItem;

        /// <summary>
        /// The data must be a List&lt;DecorateSellInfo&gt;; any other type makes the cast throw.
        /// Child i is shown and filled only when the list has an entry i. For example, with 4
        /// children and 3 entries, the fourth child is hidden.
        /// </summary>
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            base.UpdateCell(holder, data);
            List<DecorateSellInfo> sellInfo = (List<DecorateSellInfo>)data;
            for (int i = 0; i < cellItem.Length; i++)
            {
                if (i < sellInfo.Count)
                {
                    cellItem[i].gameObject.SetActive(true);
                    cellItem[i].InitialData(sellInfo[i]);
                }
                else
                {
                    cellItem[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
