/*
 * Runs the sub-island bag dialog with two tabs, resources and props, over the bag's itemList.
 * Opening resets to the resource tab and creates one PackageItem per bag entry with a positive
 * amount. FreshPackageView then filters those items by tab and refreshes the prop slot row through
 * InitPropManager. The dialog listens to RefreshPropManager while enabled and re-filters on each
 * trigger. Open and close use DOTween sequences, with isClosed blocking a second close.
 */
using System.Collections.Generic;
using GameClient;
using static GameClient.SubIslandModule;
using UnityEngine;
using XUI;
using DG.Tweening;
using UnityEngine.UI;

namespace UI
{
    public class PackageDialog : SingleUiBehaviour<PackageDialog>
    {
        public BagPropItem[] BagPropItems;
        public Image BlackBG;
        public CanvasGroup content;
        public GameObject Prefab_PackageItem;
        public Transform Trans_ContentLayout;
        [RenameAttr("道具栏")]
        public GameObject Bottom;

        //关闭按钮是否已经点击
        private bool isClosed = false;

        /// <summary>
        /// Item views keyed by item Id; Add throws if the same Id is added twice.
        /// </summary>
        private Dictionary<int, PackageItem> _packages = new Dictionary<int, PackageItem>();

        /// <summary>
        /// Read through Client.Ins.SubBag on every access rather than cached.
        /// </summary>
        private Dictionary<int, SubBagInfo> _itemList => Client.Ins.SubBag.itemList;

        public State propBtnState;
        public State resourceBtnState;
        private Sequence anim_Fade;

        private void OnDisable()
        {
            RefreshPropManager.Remove(RefreshProp);
            // Triggered after this dialog has removed its own handler, so the remaining listeners
            // refresh without re-entering RefreshProp.
            RefreshPropManager.Trigger();
        }

        private void OnEnable()
        {
            RefreshPropManager.Register(RefreshProp);
        }

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay("UI/SubisLand/SubPackageDialog");
        }

        private GameClient.SubItemType _curSubItemType;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Each opening starts on the resource tab, whichever tab was used last time.
            _curSubItemType = GameClient.SubItemType.Resource;
            InitItem();
            ShowAnim();

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            SubisLandMainDialog.Ins?.OnMoveHideUI(false, false, true);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        #region 动画

        public void ShowAnim()
        {
            isClosed = false;
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;
            Bottom?.SetActive(false);
            anim_Fade = DOTween.Sequence();
            // Scale overshoots from 0 to 1.14, 0.92, 1.04 and then 1 over 0.6 seconds. Meanwhile
            // the content fades in and the backdrop fades to 0.6 alpha, both over the first 0.4
            // seconds.
            anim_Fade
                .Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1, 0.08f))
                .Insert(0, content.DOFade(1, 0.4f))
                .Insert(0, BlackBG.DOFade(0.6f, 0.4f))
                ;
                
        }

        public void CloseAnim(System.Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;
            // Killing the opening sequence stops it fighting the closing tweens if close is
            // pressed mid-animation.
            anim_Fade.Kill();
            Bottom?.SetActive(false);
            anim_Fade = DOTween.Sequence();
            // A 0.15 second swell to 1.1 is followed by a 0.4 second shrink to zero, with both
            // fades starting at 0.15. The whole close takes 0.55 seconds before the menu steps
            // back and cb runs.
            anim_Fade
                .Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(()=>
                {
                    UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke();
                })
                ;
        }
        #endregion
        public void OnBtnCloseClick()
        {
            CloseAnim();
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }

        #region 背包
        public void InitItem()
        {
            RenewViewInfo();
            // Entries with zero or negative amount get no view, so later tab switches never show
            // them.
            foreach (var info in _itemList.Values)
            {
                if (info.Amount > 0)
                {
                    var item = Instantiate(Prefab_PackageItem, Trans_ContentLayout).GetComponent<PackageItem>();
                    _packages.Add(info.Data.Id, item);
                }
            }

            FreshPackageView();
        }

        public void FreshPackageView()
        {
            RenewViewInfo();
            foreach (var id in _packages.Keys)
            {
                var item = _packages[id];
                // Looks up the bag entry by the same Id, so _itemList must still contain every key
                // in _packages.
                item.Fresh(_itemList[id]);

                // The prop tab shows only prop items; the resource tab shows every item whose type
                // is not Prop.
                if (_curSubItemType == GameClient.SubItemType.Prop)
                {
                    // 只显示道具
                    if (item.SubItemType != _curSubItemType)
                        item.gameObject.SetActive(false);
                    else
                        item.gameObject.SetActive(true);
                }
                else
                {
                    if (item.SubItemType == GameClient.SubItemType.Prop)
                        item.gameObject.SetActive(false);
                    else
                        item.gameObject.SetActive(true);
                }
                
                // Any item whose Id appears in CurPropList is hidden on both tabs, overriding the
                // tab filter above.
                foreach (var value in Client.Ins.SubIsland.CurPropList.Values)
                {
                    if (item.SubItemData.Id == value.Data.Id) 
                        item.gameObject.SetActive(false);
                }
            }
            // The slot row is rebuilt on every refresh, so tab switches and prop events all update
            // it.
            InitPropManager();
        }

       
        public void ClickOnProp()
        {
            _curSubItemType = GameClient.SubItemType.Prop;
            FreshPackageView();
        }

        public void ClickOnResources()
        {
            _curSubItemType = GameClient.SubItemType.Resource;
            FreshPackageView();
            //重置红点状态
            if (_curSubItemType == GameClient.SubItemType.Resource)
            {
                // Opening the resource tab clears redHot on every bag entry, not only resources,
                // before the main dialog recomputes its bag marker.
                foreach (var prop in _itemList.Values)
                {
                    prop.redHot = false;
                }
            }

            SubisLandMainDialog.Ins.FreshBagRedHot();
        }
        #endregion

        void RenewViewInfo()
        {
            // Both buttons are reset first so exactly one ends selected; the prop bar is shown
            // only on the prop tab.
            propBtnState.stateChange(STATE.NOT_SELECTED);
            resourceBtnState.stateChange(STATE.NOT_SELECTED);
            if (_curSubItemType == GameClient.SubItemType.Prop)
            {
                propBtnState.stateChange(STATE.SELECTED);
                Bottom?.SetActive(true);
            }
            else
            {
                resourceBtnState.stateChange(STATE.SELECTED);
                Bottom?.SetActive(false);
            }
                
        }

        public void SetCurProp(int index,SubItemData Data)
        {
            // Indices 0 to 4 update the matching slot and then refresh the whole view; any other
            // index is ignored.
            switch (index)
            {
                case 0:
                    BagPropItems[0].RenewViewInfo(Utility.Ins.GetSpriteSubIsLandByID(Data.Img), Client.Ins.SubItem.FindItemByType(Data.Currency).NowAmount);
                    FreshPackageView();
                    break;
                case 1:
                    BagPropItems[1].RenewViewInfo(Utility.Ins.GetSpriteSubIsLandByID(Data.Img), Client.Ins.SubItem.FindItemByType(Data.Currency).NowAmount);
                    FreshPackageView();
                    break;
                case 2:
                    BagPropItems[2].RenewViewInfo(Utility.Ins.GetSpriteSubIsLandByID(Data.Img), Client.Ins.SubItem.FindItemByType(Data.Currency).NowAmount);
                    FreshPackageView();
                    break;
                case 3:
                    BagPropItems[3].RenewViewInfo(Utility.Ins.GetSpriteSubIsLandByID(Data.Img), Client.Ins.SubItem.FindItemByType(Data.Currency).NowAmount);
                    FreshPackageView();
                    break;
                case 4:
                    BagPropItems[4].RenewViewInfo(Utility.Ins.GetSpriteSubIsLandByID(Data.Img), Client.Ins.SubItem.FindItemByType(Data.Currency).NowAmount);
                    FreshPackageView();
                    break;
                default:
                    break;
            }
        }

        void InitPropManager()
        {
            // Every slot is hidden first, so slots with no entry in CurPropList stay empty.
            for (int i = 0; i < BagPropItems.Length; i++)
            {
                BagPropItems[i].HideComponent();
            }

            foreach (var prop in Client.Ins.SubIsland.CurPropList)
            {
                // CurPropList keys are used directly as slot indices, so they must lie within
                // BagPropItems.
                BagPropItems[prop.Key].RenewViewInfo(Utility.Ins.GetSpriteSubIsLandByID(prop.Value.Data.Img), Client.Ins.SubItem.FindItemByType(prop.Value.Data.Currency).NowAmount);
            }
        }

        void RefreshProp(ClientEvent e, params object[] args)
        {
            FreshPackageView();
        }
    }
}
