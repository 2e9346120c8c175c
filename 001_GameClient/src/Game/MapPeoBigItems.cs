/*
 * Builds the detail panel for one character entry of a sprite map, then fills it with one
 * MapSmallItems row per level. BindData chooses a path by category ID. The two fixed IDs and owned
 * characters go through MainPeo, which shows portrait, name and biography. Other characters show
 * either an outline when no item is unlocked, or the portrait with rows. The draw and content
 * panels are shown one at a time, and ChangeUpShowHand swaps them with DOTween sequences. Rows
 * call back through MapPeoBigItems.Ins.ResumeItemsArrowGray to clear tips on earlier rows once
 * they show as collected.
 */
using DG.Tweening;
using GameClient;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// Singleton so the MapSmallItems rows it spawns can reach this panel through
    /// MapPeoBigItems.Ins.
    /// </summary>
    public class MapPeoBigItems : Singleton<MapPeoBigItems>
    {
        /// <summary>
        /// Cloned once per level by ShowItems; the clone must carry a MapSmallItems component,
        /// since BindData is called on it straight away.
        /// </summary>
        public GameObject mapSmallItemPre;

        [Header("解锁状态")]
        public GameObject unLockPeo;  //解锁状态的人的节点
        /// <summary>
        /// Portrait image, set to its native size and then shrunk to 40% in both MainPeo and
        /// OtherPeo.
        /// </summary>
        public GameObject unLockPeoItemSp;
        public Text unLockPeoName;

        /// <summary>
        /// Receives a DragDispatch component in BindData so drags on it reach the right scroll
        /// views.
        /// </summary>
        public GameObject contentScroll;
        public GameObject content;
        /// <summary>
        /// Shown instead of content only when the building flag is set and every item's reward is
        /// claimed; the two are never meant to be active together.
        /// </summary>
        public GameObject draw;
        public Text peoDec;
        public GameObject decBtn;

        [Header("未解锁状态")]
        public GameObject lockPeo;  //未解锁状态的人的节点
        /// <summary>
        /// Outline image shown in the locked state, scaled the same way as the portrait.
        /// </summary>
        public GameObject peoItemSp;

        /// <summary>
        /// Kept from the last BindData call.
        /// </summary>
        private int peoCateID;

        /// <summary>
        /// anim1 hides draw and anim2 shows it; each is kept so a second call while it plays is
        /// ignored instead of restarting the tween.
        /// </summary>
        Sequence anim1, anim2;

        /// <summary>
        /// Scratch list for HideLastQues, cleared at the start of each call.
        /// </summary>
        List<int> indexCount = new List<int>();

        /// <summary>
        /// 绑定数据并且展示
        /// </summary>
        public void BindData(SpriteMapData spriteMapData, GameObject bigContent)
        {

            peoCateID = spriteMapData.CategoryID;

            // These two category IDs skip the ownership check and pass true for the building flag.
            if(peoCateID == 899900 || peoCateID == 890000)
            {
                MainPeo(spriteMapData, true);                             
            }
            else
            {
                OtherPeo(spriteMapData);
            }

            // Horizontal drags go to the parent of content (this panel's row strip) and vertical
            // drags go to the parent of bigContent (the outer list).
            var dragDisparch = contentScroll.AddComponent<DragDispatch>();
            dragDisparch.HDragGo = content.transform.parent.gameObject;
            dragDisparch.VDragGo = bigContent.transform.parent.gameObject; 
        }

        /// <summary>
        /// Shared unlocked display; isBuildunLock decides whether draw can appear and is passed on
        /// to each row.
        /// </summary>
        private void MainPeo(SpriteMapData spriteMapData, bool isBuildunLock)
        {
            unLockPeo.SetActive(true);
            lockPeo.SetActive(false);

            decBtn.SetActive(true);

            // Example: 3 items with 2 rewards claimed gives draw hidden and content shown, even
            // when isBuildunLock is true.
            draw.SetActive(isBuildunLock && IsItemsAllGetReward(spriteMapData));
            content.SetActive(!draw.activeSelf);

            //第一个人物的图片和名字读取
            List<TokenHumanData> tokenHumanDatas = Client.Ins.MergeForest.TokenHumanDatas;
            // The loop has no break, so if several entries share the HumanID the last one sets the
            // texts.
            for (int i = 0; i < tokenHumanDatas.Count; i++)
            {
                if (tokenHumanDatas[i].HumanID == spriteMapData.CategoryID)
                {
                    int pitchID = tokenHumanDatas[i].PortraitsID;

                    unLockPeoItemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByResourcesID(pitchID);//通过图片ID获取图集中的图片资源
                    unLockPeoItemSp.GetComponent<Image>().SetNativeSize();

                    var size = unLockPeoItemSp.transform.GetComponent<RectTransform>().sizeDelta;
                    // Example: a native size of 500x800 becomes 200x320.
                    unLockPeoItemSp.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x * 0.4f, size.y * 0.4f);

                    int nameID = tokenHumanDatas[i].NameID;
                    unLockPeoName.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(nameID));

                    int decID = tokenHumanDatas[i].BiographyID;

                    peoDec.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(decID));
                }
            }

            // Rows are told the character is unlocked; the building flag decides graying of the
            // last row.
            ShowItems(spriteMapData, true, isBuildunLock);
        }

        private void OtherPeo(SpriteMapData spriteMapData)
        {
            int[] HumanOwned = Client.Ins.MergeForest.HumanOwned;

            // The owned-ID list is rebuilt from HumanOwned on every call.
            if (GetHadPeoIndex(HumanOwned).Contains(spriteMapData.CategoryID))
            {
                // This result is passed as MainPeo's building flag, so draw can appear only when
                // it is true.
                var isNeedGray = Client.Ins.TerrainBuilding.IsCharacterPutIntoBuilding(spriteMapData.CategoryID);

                MainPeo(spriteMapData, isNeedGray);
            }
            else //需要收集的
            {
                // Uncollected characters have no biography button and always start on the content
                // panel.
                decBtn.SetActive(false);

                draw.SetActive(false);
                content.SetActive(true);

                List<int> tokenIDs = spriteMapData.ItemID;

                // IsHadItemUnLock reads items[0], so ItemID must not be empty here.
                if (!IsHadItemUnLock(tokenIDs, spriteMapData))
                {
                    unLockPeo.SetActive(false);
                    lockPeo.SetActive(true);

                    //未解锁需要收集的人的图片和名字读取
                    List<TokenHumanData> tokenHumanDatas = Client.Ins.MergeForest.TokenHumanDatas;
                    for (int i = 0; i < tokenHumanDatas.Count; i++)
                    {
                        if (tokenHumanDatas[i].HumanID == spriteMapData.CategoryID)
                        {
                            int outlineID = tokenHumanDatas[i].OutLineID;

                            peoItemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByResourcesID(outlineID);//通过图片ID获取图集中的图片资源
                            peoItemSp.GetComponent<Image>().SetNativeSize();

                            var size = peoItemSp.transform.GetComponent<RectTransform>().sizeDelta;
                            peoItemSp.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x * 0.4f, size.y * 0.4f);
                        }

                    }
                    // In the locked state no rows are created; only the outline is shown.
                    return;
                }


                //需要收集的人的图片和名字读取
                List<TokenHumanData> tokenHumans = Client.Ins.MergeForest.TokenHumanDatas;
                // Same lookup as MainPeo but without the biography, since decBtn is hidden.
                for (int i = 0; i < tokenHumans.Count; i++)
                {
                    if (tokenHumans[i].HumanID == spriteMapData.CategoryID)
                    {
                        int pitchID = tokenHumans[i].PortraitsID;

                        unLockPeoItemSp.GetComponent<Image>().sprite = Utility.Ins.GetSpriteByResourcesID(pitchID);//通过图片ID获取图集中的图片资源
                        unLockPeoItemSp.GetComponent<Image>().SetNativeSize();

                        var size = unLockPeoItemSp.transform.GetComponent<RectTransform>().sizeDelta;
                        unLockPeoItemSp.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x * 0.4f, size.y * 0.4f);

                        int nameID = tokenHumans[i].NameID;
                        unLockPeoName.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByID(nameID));
                    }

                }

                // Both flags false, so the last and second-to-last rows are grayed and ordinary
                // rows gray by their own ownership check.
                ShowItems(spriteMapData, false, false);
            }

        }

        /// <summary>
        /// Creates Level rows in order, so child i of content is row i; ItemID, RewardNum and Mark
        /// need at least Level entries each.
        /// </summary>
        private void ShowItems(SpriteMapData spriteMapData, bool isPeounLock, bool isBuildunLock)
        {
            for (int i = 0; i < spriteMapData.Level; i++)
            {
                GameObject mapSmallItem = Instantiate(mapSmallItemPre, content.transform);
                mapSmallItem.GetComponent<MapSmallItems>().BindData(spriteMapData.CategoryID, spriteMapData.Level, spriteMapData.ItemID[i], spriteMapData.RewardNum[i], spriteMapData.Mark[i], i, isPeounLock, isBuildunLock);
            }
        }

        //根据SpriteMapData中的uiAssetID，去MergeForest表中查找到id对应的数据的spriteName（也就是图片名字），然后去getPicbyName中查找对应的图片
        private string GetPicNameString(int id)
        {
            MergeForestSpriteData mergeForestSpriteData;
            Client.Ins.MergeForest.SpriteDatas.TryGetValue(id, out mergeForestSpriteData);
            return mergeForestSpriteData.spriteName;
        }

        /// <summary>
        /// Collects the positions in peoArr holding 1, then returns the HumanIDs read from
        /// tokenHumanDatas at those positions. Example: {1,0,1,1} returns the HumanIDs at
        /// positions 0, 2 and 3.
        /// </summary>
        private List<int> GetHadPeoIndex(int[] peoArr)
        {
            List<int> HadPeo = new List<int>();

            for (int i = 0; i < peoArr.Length; i++)
            {
                if (peoArr[i] == 1)
                {
                    HadPeo.Add(i);
                }
            }

            List<TokenHumanData> tokenHumanDatas = Client.Ins.MergeForest.TokenHumanDatas;

            List<int> HadPeoIDs = new List<int>();

            //按拥有的位置读取
            for (int i = 0; i < HadPeo.Count; i++)
            {
                // Relies on each HumanOwned position matching the same position in
                // TokenHumanDatas.
                HadPeoIDs.Add(tokenHumanDatas[HadPeo[i]].HumanID);
            }

            return HadPeoIDs;
        }

        /// <summary>
        /// items[0] is the level's required item and items[1..] are the specific items. Any owned
        /// specific item gives true. Otherwise, when items[0] is owned, the result is true only for
        /// the four listed categories and only when Book.GetFromMap returns a goods entry. Example:
        /// items {A,B,C} with only C owned gives true at once.
        /// </summary>
        private bool IsHadItemUnLock(List<int> items, SpriteMapData spriteMapData)
        {
            //获得具体的关卡道具的id集合
            var ids = new List<int>();
            for (int i = 1; i < items.Count; i++)
            {
                ids.Add(items[i]);
            }
            //判断具体的道具是否全部存在
            if(SpecialHumanToken(ids)) return true;
            //判断该关卡需要的道具是否存在
            if (Client.Ins.Book.HadGoodsItems.ContainsKey(items[0]))
            {
                BaseGoods baseGoods = null;

                // Categories not listed leave baseGoods null, so the method returns false.
                switch (spriteMapData.CategoryID)
                {
                    case 890100:
                        baseGoods = Client.Ins.Book.GetFromMap(MergeForestItemType.PinocchioToken);
                        break;
                    case 890200:
                        baseGoods = Client.Ins.Book.GetFromMap(MergeForestItemType.MermaidToken);
                        break;
                    case 890300:
                        baseGoods = Client.Ins.Book.GetFromMap(MergeForestItemType.CinderellaToken);
                        break;
                    case 890400:
                        baseGoods = Client.Ins.Book.GetFromMap(MergeForestItemType.FrogPrinceToken);
                        break;
                }

                return baseGoods != null;
            }

            return false;
        }

        //判断具体的道具是否全部存在
        private bool SpecialHumanToken(List<int> items)
        {
            // Stops at the first owned item, so a single owned entry is enough; an empty list
            // gives false.
            bool result = false;

            for (int i = 0; i < items.Count; i++)
            {
                result = Client.Ins.Book.HadGoodsItems.ContainsKey(items[i]);
                if (result) break;
            }

            return result;
        }

        /// <summary>
        /// Example: index 2 calls ResumeGray on rows 0 and 1, then HiddenTip on row 2. Index 0 or
        /// less does nothing. Rows call this while binding, so row index must already be a child of
        /// content.
        /// </summary>
        public void ResumeItemsArrowGray(int index)  
        {
            if (index <= 0) return;

            for (int i = 0; i < index; i++)
            {
                content.transform.GetChild(i).GetComponent<MapSmallItems>().ResumeGray();
            }

            content.transform.GetChild(index).GetComponent<MapSmallItems>().HiddenTip();
        }

        /// <summary>
        /// Finds the highest owned index and hides the tip on the row after it. Example: 5 items
        /// with 0 and 2 owned hides the tip on row 3. When the last owned item is the final row,
        /// nothing is hidden.
        /// </summary>
        private void HideLastQues(SpriteMapData spriteMapData)
        {
            indexCount.Clear();
            //最后的谜题的箭头隐藏
            var items = spriteMapData.ItemID;
            for (int i = 0; i < items.Count; i++)
            {
                if(Client.Ins.Book.HadGoodsItems.ContainsKey(items[i]))
                {
                    indexCount.Add(i);
                }
            }

            if (indexCount.Count <= 0) return;

            var index = indexCount[indexCount.Count - 1] + 1;
            if (index <= items.Count - 1)
            {
                content.transform.GetChild(index).GetComponent<MapSmallItems>().HiddenTip();
            }
        }

        /// <summary>
        /// Returns false at the first unclaimed reward; an empty item list gives true.
        /// </summary>
        private bool IsItemsAllGetReward(SpriteMapData spriteMapData)
        {
            var  spriteMapInfos = Client.Ins.SpriteMap.SpriteMapInfos;
            var items = spriteMapData.ItemID;
            for (int i = 0; i < items.Count; i++)
            {
                SpriteMapInfo info;
                spriteMapInfos.TryGetValue(items[i], out info);
                if (info.IsGetReward == false) return false;
            }

            return true;
        }

        //鼠标长按改变箭头朝向
        public void ChangeUpShowHand()
        {
            if (draw.activeSelf)//如果animation面板是展开的，那么点击，让其中的箭头朝下，转移到content面板
            {
                // Ignores taps while the hide sequence plays.
                if (anim1 != null && anim1.IsPlaying()) return;

                // Draw slides to local Y 273 over 0.5 s with InCirc, then the panels swap. Draw
                // stays at 273, which is where the show sequence starts.
                anim1 = DOTween.Sequence()
                    .Append(draw.transform.DOLocalMoveY(273, 0.5f).SetEase(Ease.InCirc))
                    .AppendCallback(()=>
                    {
                        draw.SetActive(false);
                        content.SetActive(true);
                    });
                    
            }
            else //显示answr面板，并且还要有箭头朝上跳跃动作的表现
            {
                // Ignores taps while the show sequence plays.
                if (anim2 != null && anim2.IsPlaying()) return;

                // Draw is set to Y 273 in 0.1 s and the panels swap at 0.1 s. Draw then eases down
                // to Y 3 over 0.8 s. At 0.9 s a separate 0.1 s tween lifts it to Y 13 as a small
                // bounce.
                anim2 = DOTween.Sequence()
                    .Append(draw.transform.DOLocalMoveY(273, 0.1f))
                    .AppendCallback(()=>
                    {
                        draw.SetActive(true);
                        content.SetActive(false);
                    })
                    .Insert(0.1f, draw.transform.DOLocalMoveY(3, 0.8f).SetEase(Ease.OutExpo))
                    .InsertCallback(0.9f, () =>
                    {
                        draw.transform.DOLocalMoveY(13, 0.1f);
                    })
                    ;
            }
        }
    } 
}
