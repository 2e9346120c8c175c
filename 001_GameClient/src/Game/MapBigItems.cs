/*
 * Builds one category block of a collection map: a localized title, a grid of small item cells
 * five per row, and a block height sized to the number of rows. BindData creates MapSmallItems
 * cells for spriteMapData.Level entries. BindFishData creates fish cells for as many entries as
 * RewardNum has. ResumeItemsArrowGray and HideLastQues act on cells already under content by child
 * index, so they must run after one of the binds.
 */
using System.Collections.Generic;
using System.Linq;
using GameClient;
using UnityEngine;

namespace Game
{
    public class MapBigItems : Singleton<MapBigItems>
    {
        public UnityEngine.GameObject content;
        public UnityEngine.UI.Text mapName;
        public UnityEngine.GameObject mapSmallItemPre;
        public UnityEngine.GameObject mapSmallItemForFishPre;
        private List<int> indexCount = new List<int>();
        
        public void BindData(SpriteMapData spriteMapData,SpriteMapTagType type,int index)
        {
            var categoryId = spriteMapData.CategoryID;
            mapName.text = LocalizedUtil.T(Singleton<Utility>.Ins.GetLocallizedByID(categoryId));
            // ItemID, RewardNum and Mark must each have at least Level entries.
            for (int i = 0; i < spriteMapData.Level; i++)
            {
              var item=  Instantiate(mapSmallItemPre, content.transform);
              item.transform.GetComponent<MapSmallItems>().BindDataOthers(type,spriteMapData.Level,spriteMapData.ItemID[i],spriteMapData.RewardNum[i],spriteMapData.Mark[i],i,index);
              // Hides the arrow on cells 4, 9, 14 and so on, the last cell of each five-wide row.
              if ((i+1)%5==0&& i!=0)
              {
                  item.transform.GetComponent<MapSmallItems>().HiddenArrow();
              }
               
            }
            // lintLength counts rows beyond the first: Level 5 gives 0, 6 or 10 give 1, 11 gives
            // 2.
            int lintLength = 0;
            if (spriteMapData.Level%5==0)
            {
                lintLength = spriteMapData.Level / 5-1;
            }
            else
            {
                lintLength = spriteMapData.Level / 5 ;
            }
            
            // For 3 rows, height is 2*270+410 = 950. Content and title are placed at 950/2-50 =
            // 425, near the top of the block.
            int height = lintLength * 270 + 360 + 50;
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, height);
            content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height/2-50);
            mapName.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height/2-50);
        }

        public void BindFishData(SpriteMapData spriteMapData, SpriteMapTagType type, int index)
        {
            var categoryId = spriteMapData.CategoryID;
            mapName.text = LocalizedUtil.T(Singleton<Utility>.Ins.GetLocallizedByID(categoryId));
            // Here the cell count comes from RewardNum, and no row-end arrows are hidden.
            var lint = spriteMapData.RewardNum.Count;
            for (int i = 0; i < lint; i++)
            {
                var item = Instantiate(mapSmallItemForFishPre, content.transform);
                item.transform.GetComponent<MapSmallItemForFish>().SetData(type, spriteMapData.Level, spriteMapData.ItemID[i],spriteMapData.RewardNum[i], spriteMapData.Mark[i], i, index);
            }

            int lintLength = 0;
            if (lint % 5 == 0)
            {
                lintLength = lint / 5 - 1;
            }
            else
            {
                lintLength = lint / 5;
            }

            int height = lintLength * 270 + 360 + 50;
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().sizeDelta.x, height);
            content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height / 2 - 50);
            mapName.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height / 2 - 50);
        }

        public void ResumeItemsArrowGray(int index)
        {
            // An index of 0 or less does nothing.
            if (index <= 0)
            {
                return;
            }

            // Clears the gray on every cell before index and removes the tip from cell index,
            // which must exist.
            for (int i = 0; i < index; i++)
            {
                content.transform.GetChild(i).GetComponent<MapSmallItems>().ResumeGray();
            }
            content.transform.GetChild(index).GetComponent<MapSmallItems>().HiddenTip();

        }

        private void HideLastQues(SpriteMapData spriteMapData)
        {
            // Finds the last item already owned in the book and hides the tip on the next cell.
            // With items 0, 1 and 3 of 6 owned, cell 4 loses its tip. If the last item is owned,
            // nothing changes.
            indexCount.Clear();
            var list = spriteMapData.ItemID;
            for (var i = 0; i < list.Count; i++)
            {
                if (Client.Ins.Book.HadGoodsItems.ContainsKey(list[i]))
                {
                    indexCount.Add(i);
                }
            }

            if (indexCount.Count <= 0)
                return;
            int index = indexCount[indexCount.Count-1]+1;
            if (index<=list.Count-1)
            {
                content.transform.GetChild(index).GetComponent<MapSmallItems>().HiddenTip();

            }

        }
    }
}
