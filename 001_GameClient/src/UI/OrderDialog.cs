/*
 * Shows the characters waiting on orders in a vertical scroller and fills the order panel for
 * whichever item sits nearest the scroller's centre. OnUIShow builds one scroller item per queued
 * character, listens for order state events, and one frame later jumps to the requested character.
 * From then on, Update runs three jobs each frame: a click cooldown, a refresh of the selected
 * order's buttons and timer, and a state machine that snaps the list onto an item after a drag.
 * Dragging, snapping and jumping all end in RefreshItemSize, which scales the items and passes the
 * nearest index to ShowItemData; that call sets curChooseItem, which the button handlers read.
 * CloseAnim plays the exit tween and then goes back in the menu stack, and guide steps add pointer
 * arrows and advance the guide after making an order or pressing the find button.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using XUI;
using UnityEngine;
using GameClient;
using UnityEngine.UI;
using Game;
using FX;
using UnityEngine.EventSystems;
using NaughtyAttributes;

namespace UI
{
    /// <summary>
    /// Single-instance dialog; CharacterInfos, scrollerItem and curChooseItem share one index
    /// space, so index i in each refers to the same queued character.
    /// </summary>
    public class OrderDialog : SingleUiBehaviour<OrderDialog>
    {
        #region 主界面内容 
        /// <summary>
        /// Distance in content units from the scroller centre inside which an item grows; at this
        /// distance or more it stays at scrollerScaleSize.
        /// </summary>
        public static readonly float scrollerScaleSide = 240;
        /// <summary>
        /// Smallest item scale, used for every item at least scrollerScaleSide away from the
        /// centre.
        /// </summary>
        public static readonly float scrollerScaleSize = 0.76f;
        /// <summary>
        /// Content speed in units per second below which a released scroller stops coasting and
        /// snaps to the nearest item.
        /// </summary>
        public static readonly float scrollerAdsorbSpeed = 50f;
        /// <summary>
        /// The character passed here reaches OnUIShow as args[0], where it picks the first selected
        /// item.
        /// </summary>
        public static void Show(OrderCharacterInfo characterInfo = null) { UIMod<ModMenu>.Ins.Cover("UI/OrderDialog",false, characterInfo); }
        /// <summary>
        /// Guide pointer arrows, switched on by JudgeIsInGuide and CheckInGuide according to the
        /// current guide step.
        /// </summary>
        public GameObject BtnArrow_make;
        public GameObject BtnArrow_free;
        public GameObject BtnArrow_find;

        public RectTransform trans_LeafLU;
        /// <summary>
        /// Each pos_ field holds a resting anchored position captured in ShowAnim; both the open
        /// and the close tweens move relative to these values.
        /// </summary>
        private Vector2 pos_LeafLU;
        public RectTransform trans_LeafLD;
        private Vector2 pos_LeafLD;
        public RectTransform trans_LeafRD;
        private Vector2 pos_LeafRD;

        public RectTransform trans_BtnClose;
        private Vector2 pos_BtnClose;
        public RectTransform trans_BtnFoods;
        private Vector2 pos_BtnFoods;
        public RectTransform trans_BtnHandbook;
        private Vector2 pos_BtnHandbook;

        public Image BlackBG;
        public CanvasGroup content_Normal;
        public GameObject content_NoOrder;
        /// <summary>
        /// Set by CloseAnim and cleared by ShowAnim; while set, the buttons and a second close do
        /// nothing.
        /// </summary>
        private bool isClosed = false;

        /// <summary>
        /// One sequence shared by the open and close animations; CloseAnim kills it before reusing
        /// it, so an unfinished open tween cannot keep moving the same transforms.
        /// </summary>
        private DG.Tweening.Sequence anim_Fade;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Snapshot of the queue taken on open; later entries are reached only through indices
            // into this list.
            CharacterInfos = Client.Ins.Order.GetNotFreeCharacterInfoInQueue();
            // Camera following is off while the dialog is open; OnUIClose turns it back on, and
            // OnUIResume turns it off again when the dialog returns to the top.
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
            JudgeIsInGuide();
            Singleton<AudioManager>.Ins.ShowDialogAudioClip(); 
            EffectFather.SetActive(true);
            content_Map.SetActive(false);
            // Keyed by characterID; Dictionary.Add throws if two CharacterImages entries share an
            // ID.
            CharacterImageDict = new Dictionary<int, OrderCharacterImage>();
            foreach (var oneImgPair in CharacterImages)
            {
                CharacterImageDict.Add(oneImgPair.characterID,oneImgPair);
            }
            // With an empty queue, no scroller items are built and Update returns early, so only
            // the fade animation runs.
            if (CharacterInfos.Count > 0)
            {
                content_Normal.gameObject.SetActive(true);
                content_NoOrder.SetActive(false);
                Debug.Log((OrderCharacterInfo)(args[0]));
                OrderCharacterInfo chooseCharacterInfo = (OrderCharacterInfo)(args[0]);
                // Defaults to the first item when no character was passed or the passed one is not
                // found in the queue.
                int initItemIndex = 0;
                if (chooseCharacterInfo != null)
                {
                    for (int i=0;i< CharacterInfos.Count; i++)
                    {
                        if (CharacterInfos[i] == chooseCharacterInfo)
                        {
                            initItemIndex = i;
                            break;
                        }
                    }
                }
                scrollerItem = new List<OrderScrollerCharacterItem>();
                for (int i = 0; i < CharacterInfos.Count; i++)
                {
                    OrderScrollerCharacterItem item = Instantiate(PrefabCharacterItem, scrollerContent).GetComponent<OrderScrollerCharacterItem>();
                    // The indexer throws KeyNotFoundException if a queued CharacterID has no entry
                    // in CharacterImages.
                    item.Init(this, i, CharacterImageDict[CharacterInfos[i].CharacterID].spriteHead);
                    scrollerItem.Add(item);
                }
                RefreshAllItemAnimState();
                // Keeps the badge animations in step with order changes while the dialog is open;
                // OnUIClose removes this handler.
                OrderModule.EventOnOrderStateChange.Register(RefreshAllItemAnimState);
                // The jump reads the items' localPosition values, so it waits one frame after the
                // items are instantiated.
                StartCoroutine(DelayRefresh(initItemIndex));
            }
            else
            {
                content_Normal.gameObject.SetActive(false);
                content_NoOrder.SetActive(true);
            }
            // Must run after CharacterInfos is assigned, because ShowAnim checks its Count.
            ShowAnim();
        }
        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<SmoothFollow>.Ins.IsCanMove = true;
            // Pairs with the Register in OnUIShow, so no handler stays attached to a closed
            // dialog.
            OrderModule.EventOnOrderStateChange.Remove(RefreshAllItemAnimState);
        }
        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            Singleton<SmoothFollow>.Ins.IsCanMove = false;
        }
        IEnumerator DelayRefresh(int chooseItem)
        {
            // Yielding 0 resumes the coroutine on the next frame.
            yield return 0;
            // With no animation, ScrollToItem places the content directly and calls
            // RefreshItemSize, which runs ShowItemData. Because curChooseItem starts at -1, even
            // index 0 passes the repeat check.
            ScrollToItem(chooseItem,false);
        }

        public ScrollRect CharacterScroll;
        public List<OrderScrollerCharacterItem> scrollerItem;
        public RectTransform scrollerContent;
        public GameObject PrefabCharacterItem;
        public GameObject obj_ArrowUpLight;
        public GameObject obj_ArrowUpGray;
        public GameObject obj_ArrowDownLight;
        public GameObject obj_ArrowDownGray;
        /// <summary>
        /// -1 until ShowItemData first runs; RefreshOrderState ignores any index outside
        /// CharacterInfos, including -1.
        /// </summary>
        private int curChooseItem = -1;

        [ReorderableList]
        public OrderCharacterImage[] CharacterImages;
        private Dictionary<int, OrderCharacterImage> CharacterImageDict;
        private List<OrderCharacterInfo> CharacterInfos;

        /// <summary>
        /// Captures the resting positions, pushes the leaves and buttons off by fixed offsets, then
        /// tweens them back. The panel bounces 1.14, 0.92, 1.04, 1 over 0.6 s and fades in over 0.4
        /// s.
        /// </summary>
        public void ShowAnim()
        {
            isClosed = false;
            content_Normal.transform.localScale = Vector3.zero;
            content_Normal.alpha = 0;
            BlackBG.color = Color.clear;
            // Captured before the offsets are added below, so the dialog must be at rest here;
            // these values become the targets for both animations.
            pos_LeafLU = trans_LeafLU.anchoredPosition;
            pos_LeafLD = trans_LeafLD.anchoredPosition;
            pos_LeafRD = trans_LeafRD.anchoredPosition;
            pos_BtnClose = trans_BtnClose.anchoredPosition;
            pos_BtnFoods = trans_BtnFoods.anchoredPosition;
            pos_BtnHandbook = trans_BtnHandbook.anchoredPosition;
            trans_LeafLU.anchoredPosition += new Vector2(-150, 150);
            trans_LeafLD.anchoredPosition += new Vector2(-150, -150);
            trans_LeafRD.anchoredPosition += new Vector2(150, -150);
            trans_BtnClose.anchoredPosition += new Vector2(0, 200);
            trans_BtnFoods.anchoredPosition += new Vector2(200, 0);
            trans_BtnHandbook.anchoredPosition += new Vector2(200, 0);

            anim_Fade = DOTween.Sequence();
            // The scale bounce runs only when there is an order panel to show.
            if (CharacterInfos.Count > 0)
            {
                anim_Fade.Append(content_Normal.transform.DOScale(1.14f, 0.3f))
                .Append(content_Normal.transform.DOScale(0.92f, 0.12f))
                .Append(content_Normal.transform.DOScale(1.04f, 0.1f))
                .Append(content_Normal.transform.DOScale(1f, 0.08f))
                .Insert(0, content_Normal.DOFade(1, 0.4f));
            }
            // Insert at 0 starts these tweens together with the panel bounce instead of after it.
            anim_Fade.Insert(0, BlackBG.DOFade(0.6f, 0.4f))
                 .Insert(0, trans_LeafLU.DOAnchorPos(pos_LeafLU, 0.4f))
                 .Insert(0, trans_LeafLD.DOAnchorPos(pos_LeafLD, 0.4f))
                 .Insert(0, trans_LeafRD.DOAnchorPos(pos_LeafRD, 0.4f))
                .Insert(0, trans_BtnClose.DOAnchorPos(pos_BtnClose + new Vector2(0, -60), 0.4f))
                .Insert(0.4f, trans_BtnClose.DOAnchorPos(pos_BtnClose, 0.15f))
                .Insert(0, trans_BtnFoods.DOAnchorPos(pos_BtnFoods + new Vector2(-60, 0), 0.4f))
                .Insert(0.4f, trans_BtnFoods.DOAnchorPos(pos_BtnFoods, 0.15f))
                .Insert(0, trans_BtnHandbook.DOAnchorPos(pos_BtnHandbook + new Vector2(-60, 0), 0.4f))
                .Insert(0.4f, trans_BtnHandbook.DOAnchorPos(pos_BtnHandbook, 0.15f));
        }
        /// <summary>
        /// The panel grows to 1.1 in 0.15 s and then shrinks to 0 in 0.4 s, while everything else
        /// fades or moves back out by the same offsets ShowAnim used. On completion, the mask
        /// closes, the menu goes back, cb runs, and the close sound plays, in that order.
        /// </summary>
        public void CloseAnim(System.Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;
            // Hides any material fly effects still in flight; OnUIShow reactivates the holder.
            EffectFather.SetActive(false);
            anim_Fade.Kill();
            anim_Fade = DOTween.Sequence();
            anim_Fade.Append(content_Normal.transform.DOScale(1.1f,0.15f))
                        .Append(content_Normal.transform.DOScale(0f, 0.4f))
                        .Insert(0.15f, content_Normal.DOFade(0f, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .Insert(0.15f, trans_LeafLU.DOAnchorPos(pos_LeafLU+ new Vector2(-150, 150), 0.4f))
                .Insert(0.15f, trans_LeafLD.DOAnchorPos(pos_LeafLD + new Vector2(-150, -150), 0.4f))
                .Insert(0.15f, trans_LeafRD.DOAnchorPos(pos_LeafRD + new Vector2(150, -150), 0.4f))
                .Insert(0.15f, trans_BtnClose.DOAnchorPos(pos_BtnClose + new Vector2(0, 200), 0.4f))
                .Insert(0.15f, trans_BtnFoods.DOAnchorPos(pos_BtnFoods + new Vector2(200, 0), 0.4f))
                .Insert(0.15f, trans_BtnHandbook.DOAnchorPos(pos_BtnHandbook + new Vector2(200, 0), 0.4f))
                .OnComplete(() =>
                {
                    if (BlackTipMask.Ins)
                    {
                        BlackTipMask.Ins.CloseDialog();
                    }
                    UIMod<ModMenu>.Ins.Back();
                    cb?.Invoke();
                    Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                });

        }

        /// <summary>
        /// Once the close finishes and the menu has gone back, the next queued dialog is taken from
        /// the queue.
        /// </summary>
        public void OnBtnCloseClick() {
            CloseAnim(() => {
                Client.Ins.DialogQueue.TryDequeue();
            });
        }
        /// <summary>
        /// The button handlers share a guard: IgnoreClick starts a 0.4 s cooldown in Update, and
        /// presses are also dropped while closing or while the scroller moves, because
        /// curChooseItem can still change then.
        /// </summary>
        public void OnBtnMakeClick()
        {
            if (IgnoreClick)
            {
                return;
            }
            IgnoreClick = true;
            if (isClosed)
            {
                return;
            }
            if (IsMoving())
            {
                Debug.Log("移动中不能点");
                return;
            }
            // RawMaterialItemList slot i matches the order's raw material entry i, because
            // RefreshOrderData filled the slots in that order.
            OrderCharacterInfo nowCharacterInfo = CharacterInfos[curChooseItem];
            OrderData nowOrderData = Client.Ins.Order.GetOrderData(nowCharacterInfo.OrderID);

            List<int> lackRawMaterialBagID = new List<int>();
            List<int> lackRawMaterialLackNum = new List<int>();

            // Gathers every shortfall into two parallel lists, where index j holds a bag item ID
            // and its missing count.
            for (int i = 0; i < nowOrderData.RawMaterialBagItemID.Count; i++)
            {
                if (!RawMaterialItemList[i].IsMaterialAdequate())
                {
                    Debug.Log("原料" + i + "不足");
                    lackRawMaterialBagID.Add(RawMaterialItemList[i].bagItemID);
                    lackRawMaterialLackNum.Add(RawMaterialItemList[i].GetLackNum());
                }
            }

            // If anything is missing, the buy dialog opens and the order does not start.
            if (lackRawMaterialBagID.Count > 0)
            {
                BuyFoodMaterialDialog.Show(lackRawMaterialBagID, lackRawMaterialLackNum);
            }
            else
            {
                // Every material is adequate: each slot is consumed, and a copy of its icon flies
                // to EffTarget.
                for (int i = 0; i < nowOrderData.RawMaterialBagItemID.Count; i++)
                {
                    RawMaterialItemList[i].UseRawMaterial();
                    var eff = Instantiate(obj_EffectFlyItem, EffectFather.transform);
                    eff.SetActive(true);
                    eff.transform.position = RawMaterialItemList[i].transform.position;
                    eff.GetComponent<EffOrderMaterialFly>().CopyImage(RawMaterialItemList[i].img_RawMaterialIcon);
                    // pos1 sits 2 units above the slot; pos2, the midpoint raised 2 more units, is
                    // the control point of a quadratic Bezier curve that ends at EffTarget.
                    Vector3 pos1 = eff.transform.position + new Vector3(0, 2, 0);
                    Vector3 pos4 = EffTarget.position;
                    Vector3 pos2 = Vector3.Lerp(pos1, pos4, 0.5f) + new Vector3(0, 2, 0);
                    Vector3[] posArr = new Vector3[30];
                    for (int k = 0; k < posArr.Length; k++)
                    {
                        // t runs from 1/30 to 1, so k=0 gives about 0.033 and k=29 gives exactly
                        // 1, which puts the last point on the target.
                        float t = (k + 1) / (float)posArr.Length;
                        posArr[k] = EffectManager3D.BezierMath2(pos1, pos2, pos4, t);
                    }
                    // Later slots fly faster. With 3 materials, slots 0, 1 and 2 get 0.8, 0.6 and
                    // 0.4 s, so they land at 1.2, 1.0 and 0.8 s after the 0.4 s rise and squash,
                    // and the last slot arrives first.
                    float anim1Time = 0.6f + (nowOrderData.RawMaterialBagItemID.Count - 1) * 0.1f - 0.2f * i;
                    // The effect rises for 0.3 s while stretching to 0.82×1.2 and back over 0.4 s.
                    // Append then starts the path at the end of the sequence, at 0.4 s.
                    DOTween.Sequence()
                           .Append(eff.transform.DOMove(pos1, 0.3f))
                           .Insert(0, eff.transform.DOScale(new Vector3(0.82f, 1.2f, 1f), 0.2f))
                           .Insert(0.2f, eff.transform.DOScale(Vector3.one, 0.2f))
                           .Append(eff.transform.DOPath(posArr, anim1Time, PathType.Linear, PathMode.TopDown2D, 10))
                           .OnComplete(() =>
                           {
                               Destroy(eff);
                               TargetAnim.Kill();
                               TargetAnim = DOTween.Sequence();
                               TargetAnim.Append(EffTarget.DOScale(1.1f, 0.1f))
                                 .Append(EffTarget.DOScale(1f, 0.1f));
                           });

                }
                // The order starts once the effects are launched, and RefreshOrderState switches
                // the buttons to the produce layout in this same frame.
                nowCharacterInfo.StartMakeOrder();
                RefreshOrderState();
                // Passing false advances a running guide without moving the camera or dequeuing
                // dialogs.
                CheckInGuide(false);
            }
                

        }

        /// <summary>
        /// Passes SpeedUp as the callback, so the selection is read again when the speed-up dialog
        /// confirms.
        /// </summary>
        public void OnBtnSpeedUpClick()
        {
            if (IgnoreClick)
            {
                return;
            }
            IgnoreClick = true;
            if (isClosed)
            {
                return;
            }
            if (IsMoving())
            {
                Debug.Log("移动中不能点");
                return;
            }
            CommonSpeedUpDialog.Show(Client.Ins.Order.GetFinishTime(CharacterInfos[curChooseItem]), SpeedUp);
        }
        /// <summary>
        /// This button is shown only when the diamond cost is 0, as set in RefreshOrderState, so it
        /// finishes the order directly.
        /// </summary>
        public void OnBtnFreeSpeedUpClick()
        {
            if (IgnoreClick)
            {
                return;
            }
            IgnoreClick = true;
            if (isClosed)
            {
                return;
            }
            if (IsMoving())
            {
                Debug.Log("移动中不能点");
                return;
            }
            SpeedUp();
        }

        /// <summary>
        /// Finishes the character at curChooseItem at the moment of the call, not at the moment the
        /// speed-up dialog opened.
        /// </summary>
        public void SpeedUp()
        {
            CharacterInfos[curChooseItem].FinishOrder();
        }

        /// <summary>
        /// Closes the mask and then the dialog; CheckInGuide(true) runs only after the close tween
        /// completes and the menu has gone back.
        /// </summary>
        public void OnBtnFindAliceClick()
        {
            if (IgnoreClick)
            {
                return;
            }
            IgnoreClick = true;
            if (isClosed)
            {
                return;
            }
            if (IsMoving())
            {
                Debug.Log("移动中不能点");
                return;
            }
            if (BlackTipMask.Ins)
            {
                BlackTipMask.Ins.CloseDialog();
            }
            CloseAnim(() =>
            {
                CheckInGuide(true);
            });
        }
        /// <summary>
        /// Only blocked while closing; it skips the click cooldown and the moving check.
        /// </summary>
        public void OnBtnSpecialOrderExplainClick()
        {
            if (isClosed)
            {
                return;
            }
            SpecialOrderExplainDialog.Show();
        }
        #endregion

        #region  原材料
        /// <summary>
        /// RawMaterialAddList[i-1] is the separator between slots i-1 and i, so each separator is
        /// shown or hidden together with slot i.
        /// </summary>
        public List<OrderRawMaterialItem> RawMaterialItemList;
        public List<GameObject> RawMaterialAddList;
        /// <summary>
        /// Bounding box passed to ImageScaleHelper when sizing the raw material icons.
        /// </summary>
        public static readonly Vector2 RawMaterialMaxSize = new Vector2(130, 130);
        #endregion

        #region 倒计时区
        public GameObject obj_LeftTime;
        public GameObject obj_TimeNormal;
        public GameObject obj_TimeSpeedUp;
        public Text txt_TimeNormal;
        public Text txt_TimeSpeedUp;

        public Text txt_SpeedUpDiamondNum;
        /// <summary>
        /// Recomputed from the remaining time on every RefreshOrderState call while producing.
        /// </summary>
        private int diamondNum;
        #endregion

        #region 按钮区
        public GameObject obj_BtnMake;
        public GameObject obj_BtnSpeedUp;
        public GameObject obj_BtnFreeSpeedUp;
        public GameObject obj_BtnFindAlice;
        #endregion

        #region 获奖展示区
        [ReorderableList]
        public Image[] img_Rewards;
        /// <summary>
        /// Applied to the sprite's pixel rect, so a 100×80 sprite is shown at 74×59.2.
        /// </summary>
        public const float RewardScale = 0.74f;
        [ReorderableList]
        public Image[] img_Order;
        public GameObject obj_BtnSpecialOrderExplain;
        /// <summary>
        /// Size limit for img_Order[1] only; img_Order[0] takes the sprite's native size.
        /// </summary>
        public Vector2 OrderImageMaxSize1 = new Vector2(100, 100);
        #endregion

        #region 图鉴页
        /// <summary>
        /// Like the handbook button, this is blocked only while closing, not by the cooldown or
        /// scrolling.
        /// </summary>
        public void OnBtnFoodMaterialClick() {
            if (isClosed)
            {
                return;
            }
            FoodMaterialDialog.Show();
        }
        public void OnBtnOrderHandbookClick() {
            if (isClosed)
            {
                return;
            }
            OrderHandbookDialog.Show();
        }
        #endregion

        #region 小图鉴
        [Header("小图鉴")]
        public GameObject content_Map;
        public RectTransform obj_SmallMapBottom;
        public RectTransform obj_SmallMapLayout;
        public GameObject Prefab_SmallMapItem;
        public GameObject obj_SmallMapArrow;
        //以防点几次后图标错误
        private List<SmallMapItem> smallMapItemList;
        public static readonly Vector2 MapItemMaxSize = new Vector2(96, 96);
        public static readonly Vector3 MapArrowOffset = new Vector3(0, 60, 0);
        /// <summary>
        /// Items at index 0, 6, 12 and so on start a row; Init receives false for them through
        /// index % MAPCOLNUM != 0.
        /// </summary>
        public const int MAPCOLNUM = 6;
        /// <summary>
        /// The enumeration order of dictData sets both the layout order and the indices used for
        /// the arrow and the unlock checks.
        /// </summary>
        public void OnBtnRawMaterialClick(int clickID)
        {
            content_Map.SetActive(true);
            // Aligns the popup horizontally with the clicked material slot.
            obj_SmallMapBottom.transform.SetPositionX(RawMaterialItemList[clickID].transform.position.x);

            if (smallMapItemList == null)
            {
                smallMapItemList = new List<SmallMapItem>();
            }
            List<Sprite> loadSpriteList = new List<Sprite>();
            var dictData = Client.Ins.SpriteMap.GetSpriteMapItemsState(RawMaterialItemList[clickID].itemID);
            // itemIndex stays 0 if the clicked item is not among the keys, and lastUnlockItemIndex
            // stays -1 if nothing is unlocked.
            int index = 0;
            int itemIndex = 0;
            int lastUnlockItemIndex = -1;
            foreach (var item in dictData)
            {
                if (item.Key == RawMaterialItemList[clickID].itemID)
                {
                    itemIndex = index;
                }
                if (item.Value.IsUnLock)
                {
                    lastUnlockItemIndex = index;
                }
                Sprite nowItemSprite = Utility.Ins.GetSpriteByID(item.Key);
                loadSpriteList.Add(nowItemSprite);
                // The pool grows only when the chain is longer than any chain shown before.
                if (index >= smallMapItemList.Count)
                {
                    var itemObj = Instantiate(Prefab_SmallMapItem, obj_SmallMapLayout).GetComponent<SmallMapItem>();
                    smallMapItemList.Add(itemObj);
                }
                smallMapItemList[index].Init(nowItemSprite, item.Value.IsUnLock,item.Value.SpriteMapMarkType,index % MAPCOLNUM != 0);
                index++;
            }

            // Moves the pointer arrow onto the clicked item's map entry.
            SetArrowParent(itemIndex);

            // Sizes come from one call over all loaded sprites; any item past the returned count
            // is sized on its own.
            var size = ImageScaleHelper.GetImagesSizeWithLimit(loadSpriteList, MapItemMaxSize);
            for (int i = 0; i < smallMapItemList.Count; i++)
            {
                // Pooled items left over from a longer chain are hidden rather than destroyed.
                if (i >= dictData.Count)
                {
                    smallMapItemList[i].gameObject.SetActive(false);
                    continue;
                }
                smallMapItemList[i].gameObject.SetActive(true);
                if (i < size.Count)
                { 
                    smallMapItemList[i].imgItem.GetComponent<RectTransform>().sizeDelta = size[i];
                }
                else
                {
                    Vector2 curItemSize = ImageScaleHelper.GetImageSizeWithLimit(smallMapItemList[i].imgItem.sprite, MapItemMaxSize);
                    smallMapItemList[i].imgItem.GetComponent<RectTransform>().sizeDelta = curItemSize;
                }
                if (i > 0)
                {
                    // First argument: whether the previous item is unlocked. Second argument:
                    // whether this item lies past the last unlocked one. With items 0–2 unlocked,
                    // items 3 and later get true.
                    smallMapItemList[i].SetArrowAndQuestionState(smallMapItemList[i - 1].isUnlock,( i > lastUnlockItemIndex));
                }
                else
                {
                    // The first item has no predecessor, so it gets false.
                    smallMapItemList[i].SetArrowAndQuestionState(false, (i > lastUnlockItemIndex));
                }
            }
            ShowSmallMapAnim();
        }
        private Sequence anim_SmallMap;
        public void ShowSmallMapAnim()
        {
            // While the pop is playing, a new one is not started; the map contents were already
            // refreshed by the caller.
            if (anim_SmallMap != null && anim_SmallMap.IsPlaying())
            {
                return;
            }
            anim_SmallMap = DOTween.Sequence();
            obj_SmallMapBottom.transform.localScale = Vector3.zero;
            anim_SmallMap.Append(obj_SmallMapBottom.transform.DOScale(1.1f, 0.3f))
                         .Append(obj_SmallMapBottom.transform.DOScale(1f, 0.1f));
        }

        public void SetArrowParent(int itemIndex)
        {
            obj_SmallMapArrow.transform.SetParent(smallMapItemList[itemIndex].transform);
            // Once parented, the offset is local, 60 units above the item.
            obj_SmallMapArrow.transform.localPosition = MapArrowOffset;
        }

        /// <summary>
        /// Ignored while either map animation plays; the popup shrinks and then the content
        /// deactivates.
        /// </summary>
        public void OnBtnHideMapClick()
        {
            if (anim_SmallMap != null && anim_SmallMap.IsPlaying())
            {
                return;
            }
            anim_SmallMap = DOTween.Sequence();
            anim_SmallMap.Append(obj_SmallMapBottom.transform.DOScale(1.1f, 0.1f))
                .Append(obj_SmallMapBottom.transform.DOScale(0f, 0.3f))
                .OnComplete(() => {
                    content_Map.SetActive(false);
                });
        }
        #endregion

        #region 动效区
        [Header("动效")]
        public GameObject EffectFather;
        public GameObject obj_EffectFlyItem;
        public Transform EffTarget;
        /// <summary>
        /// Shared pulse on the fly target, restarted by each material arrival.
        /// </summary>
        public Sequence TargetAnim;
        #endregion

        #region 动画控制
        /// <summary>
        /// The cooldown timer counts only while IgnoreClick is set and resets when it clears. The
        /// snap state is 0 when idle, 1 just after a drag ends, 2 while coasting on inertia, and 3
        /// while tweening onto an item.
        /// </summary>
        private void Update()
        {
            if (IgnoreClick)
            {
                if (time >= 0.4f)
                {
                    IgnoreClick = false;
                    time = 0f;
                }
                else
                {
                    time += Time.deltaTime;
                }
            }
            if (CharacterInfos.Count == 0)
            {
                return;
            }
            // Runs every frame, so the produce timer text and the diamond cost stay current.
            RefreshOrderState();
            if (scrollerAdsorbState == 1)
            {
                // State 1 records one baseline y so that state 2 can measure speed starting on the
                // next frame.
                scrollerAdsorbHistoryPosY = scrollerContent.localPosition.y;
                scrollerAdsorbState = 2;
            }
            else if (scrollerAdsorbState == 2)
            {
                RefreshItemSize();
                float nowPosY = scrollerContent.localPosition.y;
                // Speed is |Δy| / Δt. Moving 0.5 units in 0.016 s gives 31.25, which is under 50,
                // so the snap starts.
                if (Mathf.Abs(nowPosY - scrollerAdsorbHistoryPosY) / Time.deltaTime < scrollerAdsorbSpeed)
                {
                    scrollerAdsorbState = 3;
                    // Inertia is off so that the ScrollRect velocity does not fight the tween; it
                    // comes back on when the tween completes.
                    CharacterScroll.inertia = false;
                    // Moving the content to minus the item's local position makes content.y +
                    // item.y zero, which is the centre that RefreshItemSize measures from.
                    scrollerAdsorbMoveTween = scrollerContent.DOLocalMove(-scrollerItem[curChooseItem].transform.localPosition, 0.2f)
                        .OnComplete(() =>
                    {
                        scrollerAdsorbState = 0;
                        CharacterScroll.inertia = true;
                    });
                }
                else
                {
                    scrollerAdsorbHistoryPosY = nowPosY;
                }
            }
            else if (scrollerAdsorbState == 3)
            {
                // Keeps scales and the selection updating while the snap tween moves the content.
                RefreshItemSize();
            }
        }

        /// <summary>
        /// Cancels a snap in progress and returns to idle; called when a new drag begins.
        /// </summary>
        public void StopAdsorb()
        {
            scrollerAdsorbMoveTween.Kill();
            scrollerAdsorbState = 0;
            CharacterScroll.inertia = true;
        }
        /// <summary>
        /// 滚动到某一项
        /// </summary>
        /// <param name="index"></param>
        /// <param name="needAnim"></param>
        public void ScrollToItem(int index,bool needAnim = true)
        {
            // The tween takes 0.15 + 0.05 per item of distance, so moving from item 1 to item 4
            // takes 0.3 s. With animation, the selection changes through RefreshItemSize in Update
            // state 3.
            if (curChooseItem == index)
            {
                Debug.Log("重复选中当前人物");
                return;
            }
            if (needAnim)
            {
                scrollerAdsorbMoveTween.Kill();
                // State 3 makes IsMoving true, blocking the order buttons until the tween
                // completes.
                scrollerAdsorbState = 3;
                scrollerAdsorbMoveTween = scrollerContent.DOLocalMove(-scrollerItem[index].transform.localPosition,0.15f + 0.05f * Mathf.Abs(index - curChooseItem))
                    .OnComplete(() =>
                {
                    scrollerAdsorbState = 0;
                    CharacterScroll.inertia = true;
                });
            }
            else
            {
                // Places the content instantly and updates the scales and the selection in the
                // same call.
                scrollerContent.localPosition = -scrollerItem[index].transform.localPosition;
                RefreshItemSize();
            }
            
        }

        /// <summary>
        /// isDragging and scrollerAdsorbState together make up IsMoving.
        /// </summary>
        private bool isDragging = false;
        private int scrollerAdsorbState = 0;
        private float scrollerAdsorbHistoryPosY = 0;
        private Tweener scrollerAdsorbMoveTween;
        /// <summary>
        /// Clears any snap first, so the user's drag is not overridden by a running tween.
        /// </summary>
        public void OnBeginDrag()
        {
            isDragging = true;
            StopAdsorb();
            Debug.Log("拖拽开始");
        }
        public void OnDrag()
        {
            Debug.Log("拖拽");
            RefreshItemSize();
        }
        public void OnDragEnd()
        {
            isDragging = false;
            // State 1 makes the next Update start watching the coasting speed.
            scrollerAdsorbState = 1;
            Debug.Log("拖拽结束");
        }

        /// <summary>
        /// A linear scale applies inside scrollerScaleSide. deltaY 0 gives 1, deltaY 120 gives 0.76
        /// + 0.24 × 120/240 = 0.88, and 240 or more gives 0.76. The nearest item becomes the
        /// selection.
        /// </summary>
        public void RefreshItemSize()
        {
            int chooseIndex = 0;
            // Large starting value, so the first item always sets the initial minimum; the strict
            // < then keeps the lower index on a tie.
            float minScaleSide = 2147483646;
            for (int i=0;i<scrollerItem.Count;i++)
            {
                float deltaY = Mathf.Abs(scrollerContent.localPosition.y + scrollerItem[i].transform.localPosition.y);
                if (deltaY > scrollerScaleSide)
                {
                    scrollerItem[i].transform.localScale = new Vector3(scrollerScaleSize,
                        scrollerScaleSize,
                        scrollerScaleSize);
                }
                else
                {
                    float nowScale = scrollerScaleSize + (1 - scrollerScaleSize) * (scrollerScaleSide - deltaY) / scrollerScaleSide;
                    scrollerItem[i].transform.localScale = new Vector3(nowScale,
                        nowScale,
                        nowScale);
                }

                if (deltaY < minScaleSide)
                {
                    minScaleSide = deltaY;
                    chooseIndex = i;
                }
            }

            ShowItemData(chooseIndex);
        }

        /// <summary>
        /// True while dragging or during any snap state; the order buttons refuse presses then.
        /// </summary>
        public bool IsMoving()
        {
            return isDragging || scrollerAdsorbState > 0;
        }
        #endregion

        #region 数据刷新
        public void ShowItemData(int index)
        {
            // Arrows, panel data and item highlights update only when the index changes, but the
            // order state refreshes on every call.
            if (curChooseItem != index)
            {
                // The up arrow is grey on the first item and the down arrow on the last, so a
                // single-item list greys both.
                if (index <= 0)
                {
                    obj_ArrowUpGray.SetActive(true);
                    obj_ArrowUpLight.SetActive(false);
                }
                else
                {
                    obj_ArrowUpGray.SetActive(false);
                    obj_ArrowUpLight.SetActive(true);
                }

                if (index >= (CharacterInfos.Count - 1))
                {
                    obj_ArrowDownGray.SetActive(true);
                    obj_ArrowDownLight.SetActive(false);
                }
                else
                {
                    obj_ArrowDownGray.SetActive(false);
                    obj_ArrowDownLight.SetActive(true);

                }
                curChooseItem = index;
                RefreshOrderData();
                for (int i=0;i< scrollerItem.Count; i++)
                {
                    scrollerItem[i].SetChooseState(i == curChooseItem);
                }
            }
            RefreshOrderState();
        }
        /// <summary>
        /// Shows only the portrait whose key matches the selected character, then fills the
        /// rewards, the order image and the raw material slots from the order data.
        /// </summary>
        public void RefreshOrderData()
        {
            foreach (var oneImgPair in CharacterImageDict)
            {
                oneImgPair.Value.imgCharacter.gameObject.SetActive(CharacterInfos[curChooseItem].CharacterID == oneImgPair.Key);
            }

            OrderData nowOrderData = Client.Ins.Order.GetOrderData(CharacterInfos[curChooseItem].OrderID);
            // Rewards beyond img_Rewards.Length are not shown, and unused reward images are
            // hidden.
            for (int i=0;i<img_Rewards.Length;i++)
            {
                if (nowOrderData.RewardID.Count > i)
                {
                    img_Rewards[i].gameObject.SetActive(true);
                    var spr = Utility.Ins.GetSpriteByID(nowOrderData.RewardID[i]);
                    img_Rewards[i].sprite = spr;
                    img_Rewards[i].GetComponent<RectTransform>().sizeDelta = new Vector2(spr.rect.width, spr.rect.height) * RewardScale;
                }
                else
                {
                    img_Rewards[i].gameObject.SetActive(false);
                }
            }

            Sprite sprSpecialEthic;
            // Special characters use the shared special order sprite instead of the order's own
            // resource.
            if (CharacterInfos[curChooseItem].IsSpeicalCharacter)
            {
                sprSpecialEthic = OrderManager.Ins.GetSpecialOrderSprite();
            }
            else
            {
                sprSpecialEthic = Utility.Ins.GetSpriteByResourcesID(nowOrderData.SpriteID);
            }
            for (int i = 0;i<img_Order.Length;i++)
            {
                img_Order[i].sprite = sprSpecialEthic;
            }
            // Both img_Order[0] and img_Order[1] are read here, so at least two entries are
            // needed.
            img_Order[0].SetNativeSize();
            img_Order[1].GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(sprSpecialEthic, OrderImageMaxSize1);
            obj_BtnSpecialOrderExplain.SetActive(CharacterInfos[curChooseItem].IsSpeicalCharacter);

            List<Sprite> loadSpriteList = new List<Sprite>();
            for (int i=0;i< RawMaterialItemList.Count; i++)
            {
                // RawMaterialID, RawMaterialBagItemID and RawMaterialNum are read at the same
                // index, so their lengths must match for the slots shown.
                if (nowOrderData.RawMaterialID.Count > i)
                {
                    RawMaterialItemList[i].gameObject.SetActive(true);
                    if (i > 0)
                    {
                        RawMaterialAddList[i - 1].SetActive(true);
                    }
                    Sprite nowSprite = Utility.Ins.GetSpriteByID(nowOrderData.RawMaterialID[i]);
                    RawMaterialItemList[i].SetRawMaterialImage(nowOrderData.RawMaterialID[i], nowSprite);
                    RawMaterialItemList[i].RefreshNum(nowOrderData.RawMaterialBagItemID[i], nowOrderData.RawMaterialNum[i]);
                    loadSpriteList.Add(nowSprite);
                }
                else
                {
                    RawMaterialItemList[i].gameObject.SetActive(false);
                    if (i > 0)
                    {
                        RawMaterialAddList[i - 1].SetActive(false);
                    }
                }
            }
            // Icon sizes are computed in one call over all shown materials and applied after the
            // loop.
            var rawMaterialSizeList = ImageScaleHelper.GetImagesSizeWithLimit(loadSpriteList, RawMaterialMaxSize);
            for (int i = 0; i < nowOrderData.RawMaterialID.Count; i++)
            {
                RawMaterialItemList[i].img_RawMaterialIcon.GetComponent<RectTransform>().sizeDelta = rawMaterialSizeList[i];
            }
        }
        /// <summary>
        /// Guards the index and then asks the order module to refresh the selected character's
        /// state before reading OrderState. Each state shows exactly one action button.
        /// </summary>
        public void RefreshOrderState()
        {
            if (CharacterInfos.Count <= curChooseItem || curChooseItem < 0)
            {
                return;
            }
            OrderCharacterInfo nowCharacterInfo = CharacterInfos[curChooseItem];
            Client.Ins.Order.RefreshCharacterState(nowCharacterInfo);
            OrderCharacterState order_CharacterState = nowCharacterInfo.OrderState;
            switch (order_CharacterState)
            {
                // Ready: only Make is available, the timer is hidden, and the material items are
                // shown.
                case OrderCharacterState.Ready:
                    obj_BtnMake.SetActive(true);
                    obj_BtnSpeedUp.SetActive(false);
                    obj_BtnFreeSpeedUp.SetActive(false);
                    obj_BtnFindAlice.SetActive(false);

                    obj_LeftTime.SetActive(false);

                    foreach (var rawItem in RawMaterialItemList)
                    {
                        rawItem.SetItemShowState(true);
                    }
                    break;
                // Produce: shows the remaining time in the VIP or the normal style, plus a
                // speed-up button that depends on the cost.
                case OrderCharacterState.Produce:
                    obj_BtnMake.SetActive(false);
                    obj_BtnFindAlice.SetActive(false);
                    obj_LeftTime.SetActive(true);
                    int tsOverTime = Client.Ins.Order.GetProduceLeftTime(nowCharacterInfo);

                    if (nowCharacterInfo.HasSpeedUpByVIP)
                    {
                        obj_TimeNormal.SetActive(false);
                        obj_TimeSpeedUp.SetActive(true);
                        txt_TimeSpeedUp.text = OrderModule.LeftTimeToString(tsOverTime);
                    }
                    else
                    {
                        obj_TimeNormal.SetActive(true);
                        obj_TimeSpeedUp.SetActive(false);
                        txt_TimeNormal.text = OrderModule.LeftTimeToString(tsOverTime);
                    }
                    diamondNum = SUtility.DiamonedByLeftTime(tsOverTime);

                    // A cost of 0 swaps the paid speed-up button for the free one, which calls
                    // SpeedUp directly.
                    if (diamondNum == 0)
                    {
                        obj_BtnSpeedUp.SetActive(false);
                        obj_BtnFreeSpeedUp.SetActive(true);
                    }
                    else
                    {
                        obj_BtnSpeedUp.SetActive(true);
                        obj_BtnFreeSpeedUp.SetActive(false);
                        txt_SpeedUpDiamondNum.text = diamondNum.ToString();
                    }

                    foreach (var rawItem in RawMaterialItemList)
                    {
                        rawItem.SetItemShowState(false);
                    }
                    break;
                // Finish: only the find button is shown.
                case OrderCharacterState.Finish:
                    obj_BtnMake.SetActive(false);
                    obj_BtnSpeedUp.SetActive(false);
                    obj_BtnFreeSpeedUp.SetActive(false);
                    obj_BtnFindAlice.SetActive(true);

                    obj_LeftTime.SetActive(false);

                    foreach (var rawItem in RawMaterialItemList)
                    {
                        rawItem.SetItemShowState(false);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
   
        /// <summary>
        /// The parameter list matches the event callback, and the defaults allow the direct call in
        /// OnUIShow; it assumes scrollerItem has one entry per CharacterInfos entry.
        /// </summary>
        public void RefreshAllItemAnimState(ClientEvent clientEvent = null, object[] args = null)
        {
            for (int i = 0; i < CharacterInfos.Count; i++)
            {
                switch (CharacterInfos[i].OrderState)
                {
                    case OrderCharacterState.Ready:
                        // A ready order shows the red-tip badge only if its raw materials are
                        // already enough.
                        if (Client.Ins.Order.IsRawMaterialEnough(CharacterInfos[i].OrderID))
                        {
                            scrollerItem[i].SetAnimState(OrderCharacterItemAnimState.RedTipScale);
                        }
                        else
                        {
                            scrollerItem[i].SetAnimState(OrderCharacterItemAnimState.Empty);
                        }
                        break;
                    case OrderCharacterState.Produce:
                        scrollerItem[i].SetAnimState(OrderCharacterItemAnimState.Hourglass);
                        break;
                    case OrderCharacterState.Finish:
                        scrollerItem[i].SetAnimState(OrderCharacterItemAnimState.FinishScale);
                        break;
                    default:
                        break;
                }
            }
        }

        #region 指引

        /// <summary>
        /// Runs on open. During guide big step 0, small steps 23–26 switch on the matching arrow,
        /// and step 23 also advances the guide by one. Any UI tip is then despawned.
        /// </summary>
        public void JudgeIsInGuide()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                switch (Client.Ins.Guide.NowGuidingSmallStep(0))
                {
                    case 23:
                        BtnArrow_make.SetActive(true);
                        Client.Ins.Guide.StartArrowAction(BtnArrow_make);
                        Client.Ins.Guide.Guide1.UpStep(1);
                        Client.Ins.Guide.Guide1.CheckGuide();
                        break;
                    case 24:
                        BtnArrow_make.SetActive(true);
                        Client.Ins.Guide.StartArrowAction(BtnArrow_make);
                        break;
                    case 25:
                        BtnArrow_free.SetActive(true);
                        Client.Ins.Guide.StartArrowAction(BtnArrow_free);
                        break;
                    case 26:
                        BtnArrow_find.SetActive(true);
                        Client.Ins.Guide.StartArrowAction(BtnArrow_find);
                        break;
                    default:
                        break;
                }
            }
            if (TipsManager.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
            
        }

        /// <summary>
        /// Called after Make (needMove false) and after the find close (needMove true). In the
        /// guide, it stops the arrow, advances one step and shows the arrow for the new step.
        /// Outside the guide, a find press moves the camera to the main character and dequeues the
        /// next dialog.
        /// </summary>
        public void CheckInGuide(bool needMove)
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                if (BlackTipMask.Ins)
                {
                    BlackTipMask.Ins.CloseDialog();
                }
                Client.Ins.Guide.StopArrowAction();
                Client.Ins.Guide.Guide1.UpStep(1);
                Client.Ins.Guide.Guide1.CheckGuide();
                // Reads the step after UpStep, so this switch sees the new small step.
                switch (Client.Ins.Guide.NowGuidingSmallStep(0))
                {
                    case 25:
                        BtnArrow_free.SetActive(true);
                        Client.Ins.Guide.StartArrowAction(BtnArrow_free);
                        break;
                    case 26:
                        BtnArrow_find.SetActive(true);
                        Client.Ins.Guide.StartArrowAction(BtnArrow_find);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (needMove)
                {
                    OrderManager.Ins.MoveToMainCharacter(new CallBack(()=> { }));
                    Client.Ins.DialogQueue.TryDequeue();
                }
            }
        }

        /// <summary>
        /// Returns the parent of the find arrow, the node that holds the find button's pointer.
        /// </summary>
        public GameObject GetBtnPointNode() 
        {
            return BtnArrow_find.transform.parent.gameObject;
        }
        #endregion

        /// <summary>
        /// Set by a guarded button press and cleared by Update once time reaches 0.4 s.
        /// </summary>
        private bool IgnoreClick;
        private float time;
    }
}
