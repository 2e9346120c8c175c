/*
 * Shows a popup of small item cells, either as hints for a collection map or as a timed preview of
 * box contents. BindData sizes the background and layout from the entry count, clones the hidden
 * Item template under layout once per dictionary entry, and gives each ItemSmall its place in the
 * grid. HideQuesTips then walks those created children by index. BindData_BoxPreView fills each
 * clone's image and count and starts a timer; Update runs that timer and invokes the stored
 * callback once it reaches ShowTime seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// One cell of the hint grid: icon, corner mark, gray look while locked, and an arrow toward
    /// the next cell.
    /// </summary>
    public class ItemSmall:MonoBehaviour
    {
        public ItemSpriteMapTips ItemSpriteMapTips;
        public SpriteRenderer Img_Icon;
        public SpriteRenderer Img_corner;
        public GameObject arrow;
        public GameObject Tip;
        public GameObject TipQues;
        public Material Gray;
        public Sprite[] Corners;

        public void BindData(int id,SpriteMapItemState spriteMapItemState,bool final,bool rowFinal,bool tip)
        {
            // The icon is looked up in this order: terrain building data (scaled down to 0.4),
            // then a sprite by id, then the TokenHumanDatas entry whose HumanID matches, using its
            // SmallID. If several entries match, the last one wins; if none match, the template's
            // sprite stays.
            if (Client.Ins.TerrainBuilding.TerrainBuildingDatas.ContainsKey(id))
            {
                TerrainBuildingData data;
                Client.Ins.TerrainBuilding.TerrainBuildingDatas.TryGetValue(id,out data);
                Img_Icon.sprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(data.PicID);
                Img_Icon.gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.4f, 0.4f, 1);
            }
            else
            { 
                var sprite = Singleton<Utility>.Ins.GetSpriteByID(id);
                if (sprite == null)
                {
                    var list = Client.Ins.MergeForest.TokenHumanDatas;
                    for (var index = 0; index < list.Count; index++)
                    {
                        if (list[index].HumanID == id)
                        {
                            int k = list[index].SmallID;
                            Img_Icon.sprite = Singleton<Utility>.Ins.GetSpriteByResourcesID(k);
                        }
                    }
                }
                else
                {
                    Img_Icon.sprite = sprite;
                }
                
            }
            if (spriteMapItemState.SpriteMapMarkType!=SpriteMapMarkType.Empty)
            {
                // A mark type whose value is N uses Corners[N-1], so Corners needs an entry for
                // every non-Empty value.
                Img_corner.sprite = Corners[(int)spriteMapItemState.SpriteMapMarkType - 1];
            }
            else
            {
                Img_corner.gameObject.SetActive(false);
            }

            
            // Icon and arrow are grayed only here and are not restored in this class.
            if (!spriteMapItemState.IsUnLock)
            {
                //变灰
                Img_Icon.material = Gray;
                arrow.GetComponent<SpriteRenderer>().material = Gray;
            }

            // rowFinal is true on every sixth cell, so the arrow never points past the end of a
            // row or past the last cell.
            if (final|| rowFinal)
            {
                arrow.SetActive(false);
            }
            // The tip appears only on the cell whose id equals the itemId given to
            // ItemSpriteMapTips.BindData.
            Tip.gameObject.SetActive(tip);
        }
    }
    public class ItemSpriteMapTips : MonoBehaviour
    {
        public GameObject bg;
        public GameObject bgsp;
        public GameObject layout;
        public GameObject Item;
        /// <summary>
        /// isCanCalc starts the Update timer; only BindData_BoxPreView sets it.
        /// </summary>
        private bool isCanCalc = false;
        private float totalTimer = 0;
        private int ShowTime;
        private System.Action CallBack;

        //图鉴提示
        public void BindData(int itemId,Dictionary<int,SpriteMapItemState> spriteData )
        {
            int count = spriteData.Count;

            // An empty dictionary returns before any resizing, so nothing is created.
            if (count <= 0)
            {
                return;
            }

            // With six or more entries the width is kept and the height grows. lineNum counts rows
            // beyond the first: 6 gives 0 (height 2.5), 7 or 12 give 1 (4.8), 13 gives 2 (7.1).
            if (count>=6)
            {
                int lineNum = 0;
               
                if (count%6==0)
                {
                    lineNum = count / 6-1;
                }
                else
                {
                    lineNum = count / 6 ;
                }
                float bgSize = lineNum * 2.3f+2.5f;
               
                bg.GetComponent<RectTransform>().sizeDelta = new Vector2(bg.GetComponent<RectTransform>().sizeDelta.x, bgSize);
                bgsp.GetComponent<SpriteRenderer>().size = new Vector2(bgsp.GetComponent<SpriteRenderer>().size.x,bgSize);
                layout.GetComponent<RectTransform>().sizeDelta = new Vector2(bg.GetComponent<RectTransform>().sizeDelta.x, bgSize);
            }
            else
            {
                // With fewer than six entries the cells fit one row, and only the width changes: 4
                // entries give 10.
                float bg1Size = count * 2.5f;
                bg.GetComponent<RectTransform>().sizeDelta = new Vector2(bg1Size, bg.GetComponent<RectTransform>().sizeDelta.y);
                bgsp.GetComponent<SpriteRenderer>().size = new Vector2(bg1Size, bgsp.GetComponent<SpriteRenderer>().size.y);
                layout.GetComponent<RectTransform>().sizeDelta = new Vector2(bg1Size, bg.GetComponent<RectTransform>().sizeDelta.y);
            }
            int k = 0;
            // k is the 1-based position in dictionary enumeration order, which also sets the order
            // of the cells.
            foreach (var item in spriteData)
            {
                k++;
                GameObject item1 = Instantiate(Item, layout.transform);
                item1.GetComponent<ItemSmall>().BindData(item.Key, item.Value,k==spriteData.Count,k%6==0,itemId==item.Key);
                item1.SetActive(true);
            }

            // This must run after the cells exist, because it addresses layout's children by
            // index.
            HideQuesTips(spriteData);


        }

        //目前只有一个问号展示需求
        private void HideQuesTips(Dictionary<int, SpriteMapItemState> spriteData)
        {
            // Indices are taken in the same enumeration order used to create the cells, so index i
            // should match layout child i.
            indexCount.Clear();
            for (var i = 0; i < spriteData.Count; i++)
            {
                var t = spriteData.ElementAt(i).Value;
                if (t.IsUnLock)
                {
                    indexCount.Add(i);
                }
            }

            // If no entry is unlocked, every question mark stays visible.
            if (indexCount.Count <= 0)
                return;

            // Hides question marks from the first cell through the cell just after the last
            // unlocked one. For example, with entries 0 and 2 unlocked, cells 0 to 3 are hidden.
            // The loop is bounded by childCount.
            for (int i = 0; i <= (indexCount[indexCount.Count-1]+1) && i < layout.transform.childCount; i++)
            {
                layout.transform.GetChild(i).GetComponent<ItemSmall>().TipQues.SetActive(false);
            }
            
            
        }


        //展示预览
        public void BindData_BoxPreView(List<int> listItemID,List<int> ItemNum,int showTimes,System.Action cb)
        {
            // Time and callback are stored before the empty check, so an empty list replaces them
            // but never starts the timer.
            this.ShowTime = showTimes;
            this.CallBack = cb;

            int count = listItemID.Count;
            if (count <= 0)
            {
                return;
            }

            // Up to three items get 140 of width each (3 gives 420). Larger counts keep the
            // template's size.
            if (count <= 3)
            {
                float bg1Size = count * 140;
                bg.GetComponent<RectTransform>().sizeDelta = new Vector2(bg1Size, bg.GetComponent<RectTransform>().sizeDelta.y);
                bgsp.GetComponent<RectTransform>().sizeDelta = new Vector2(bg1Size, bgsp.GetComponent<RectTransform>().sizeDelta.y);
                layout.GetComponent<RectTransform>().sizeDelta = new Vector2(bg1Size, bg.GetComponent<RectTransform>().sizeDelta.y);
            }
            for (int i = 0; i < listItemID.Count; i++)
            {
                var itemPrefab = Instantiate(Item, layout.transform);
                // The clone must have child 0 holding an Image at child 1 and a Text at child 3.
                // ItemNum is read at the same index as listItemID.
                Image itemPic = itemPrefab.transform.GetChild(0).GetChild(1).GetComponent<Image>();
                itemPic.sprite = Singleton<Utility>.Ins.GetSpriteByID(listItemID[i]);
                itemPic.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(itemPic.sprite, new Vector2(90f, 90f));
                itemPrefab.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = ItemNum[i].ToString();
                itemPrefab.SetActive(true);

            }

            // Starts the countdown that Update checks.
            isCanCalc = true;
        }

        private void Update()
        {
            if (isCanCalc)
            {
                totalTimer += Time.deltaTime;
                // ShowTime is whole seconds. The timer stops and resets before the callback runs,
                // so the callback fires once per preview.
                if (totalTimer>=ShowTime)
                {
                    isCanCalc = false;
                    totalTimer = 0f;
                    CallBack?.Invoke();

                }
            }
            
        }

        private void OnDestroy()
        {
            isCanCalc = false;
        }

        /// <summary>
        /// Scratch list, cleared at the start of each HideQuesTips call.
        /// </summary>
        private List<int> indexCount = new List<int>();
    }
}
