/*
 * Shovel tool for removing items. DragShovel highlights removable goods and starts following the
 * pointer. Update then raycasts each frame for the first unlocked grid under the pointer and
 * decides whether its item can be removed. DragEnd shows ShovelDialog for a removable item and
 * stops the drag either way, keeping currentGrid. UseShovel then clears and despawns the item on
 * that kept currentGrid.
 */
using DG.Tweening;
using FX;
using GameClient;
using UI;
using UnityEngine;

namespace Game
{
    public class Shovel : Singleton<Shovel>
    {
        /// <summary>
        /// Parking position that moves the shovel far out of view whenever it is not being dragged.
        /// </summary>
        readonly Vector3 DEFAULT_POS = new Vector3(-10000f, -10000f, 0);
        private Sequence _shovelSeq = null;
        private Sequence _moveSequence = null;
        Vector3 localPos;
        GridItem lastGrid;
        bool _isDragging = false;

        public GameObject shovelAnim;
        [HideInInspector] public GridItem currentGrid;
        bool isCanRemove = false;

        /// <summary>
        /// Update paints gridSprite with canRemoveCol each frame, and switches it to
        /// canNotRemoveCol only when the grid under the shovel holds a removable item.
        /// </summary>
        [Header("铲子下方格子颜色")]
        public Color canRemoveCol = new Color(1f, 0f, 0f, 1f);
        public Color canNotRemoveCol = new Color(1f, 1f, 1f, 0.5f);

        private System.Action _changeAction;
        private System.Action _resetAction;
        Quaternion defaultRotate;
        public SpriteRenderer shovelSprite;
        public SpriteRenderer gridSprite;
        void Start()
        {
            // _changeAction highlights removable goods when a drag starts, and _resetAction
            // restores their colour on use or cancel.
            _changeAction = ChangeMaterialValue;
            _resetAction = ResetMaterialValue;
            localPos = shovelSprite.transform.localPosition;
            defaultRotate = shovelAnim.transform.rotation;

        }

        private void OnEnable()
        {
            transform.position = DEFAULT_POS;
           

        }

        public void DragShovel()
        {
            // No drag starts while a guide runs.
            if (Client.Ins.Guide.IsGuiding) return;
            shovelAnim.gameObject.SetActive(false);
            _changeAction?.Invoke();
            var pos = Singleton<GameManager>.Ins.gameCamera.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            transform.position = pos;
            _isDragging = true;
        }

        /// <summary>
        /// 铲子动画
        /// </summary>
        /// <param name="cb">动画播放完毕回调</param>
        private void PlayAnimation(System.Action cb)
        {
            System.Action InvokeAction = cb;
            InvokeAction?.Invoke();
        }

        private void PlayMoveAnimation()
        {
            if (!isCanRemove)
            {
                _shovelSeq?.Pause();
                return;
            }
        }

        public void DragEnd()
        {
            // isCanRemove reflects the last Update frame before the drag ends.
            if (isCanRemove)
            {

                Debug.Log(currentGrid.gridInfo.CurrentItem.gameItemInfo.ID.ToString() + "  id===");
                ShovelDialog.Show(currentGrid.gridInfo.CurrentItem.gameItemInfo.ID);


                CancelUseShovel();

                return;
            }

            CancelUseShovel();
        }

        public bool UseShovel()
        {

            _resetAction?.Invoke();
            ResetShovel();

            shovelAnim.gameObject.SetActive(true);
            PlayAnimation(() =>
            {

                shovelAnim.transform.position = DEFAULT_POS;
                shovelAnim.transform.rotation = defaultRotate;
                // The item is read from currentGrid when the callback runs, then cleared from the
                // grid and data before being despawned.
                Item item = currentGrid.gridInfo.CurrentItem;
                if (item != null)
                {
                    item.ClearGridData();
                    item.ClearSelfData();
                    item.DespawnItem();
                }

            });
            return true;

       }

        public void CancelUseShovel()
        {
            _resetAction?.Invoke();
            ResetShovel();
        }

        void ResetShovel()
        {
            _isDragging = false;
            transform.position = DEFAULT_POS;
        }

        void ChangeMaterialValue()
        {
            foreach (BaseGoods baseGoods in Singleton<GameManager>.Ins.CanRemoveSet)
            {
                var goodsInfo = baseGoods.goodsInfo;
                var currentGridItem = baseGoods.item.gameItemInfo.CurrentGridItem;
                // Goods are highlighted only when they have info, are not fog-locked, sit on an
                // unblocked grid and report IsCanRemove. Fog-locked goods in NotCanRemoveSet get
                // ChangeMaterialsForShove(false) instead.
                if (goodsInfo == null || goodsInfo.IsFogAreaLock || currentGridItem == null || currentGridItem.IsBlock || !baseGoods.item.IsCanRemove)
                    continue;
                
                baseGoods.item.ChangeMaterialsForShove(true);
            }

            foreach (BaseGoods baseGoods in Singleton<GameManager>.Ins.NotCanRemoveSet)
            {
                if (baseGoods.goodsInfo.IsFogAreaLock)
                    baseGoods.item.ChangeMaterialsForShove(false);
            }
        }

        void ResetMaterialValue()
        {
            foreach (BaseGoods baseGoods in Singleton<GameManager>.Ins.CanRemoveSet)
            {
                var goodsInfo = baseGoods.goodsInfo;
                var currentGridItem = baseGoods.item.gameItemInfo.CurrentGridItem;
                // The reset skips the same cases as the highlight except the IsCanRemove test.
                if (goodsInfo == null || goodsInfo.IsFogAreaLock || currentGridItem == null || currentGridItem.IsBlock)
                    continue;
                baseGoods.item.SetColor(false);
            }
        }

        void Update()
        {
            if (!_isDragging)
                return;
            // State is reset each frame, so isCanRemove and currentGrid reflect only the pointer's
            // current position.
            isCanRemove = false;
            currentGrid = null;
            gridSprite.color = canRemoveCol;
            // Layer mask 512 is 1 << 9, so only colliders on layer 9 within 15 units along the ray
            // are hit.
            var mousRay = Physics2D.GetRayIntersectionAll(Singleton<GameManager>.Ins.gameCamera.ScreenPointToRay(Input.mousePosition), 15f, 512);
        
            if (mousRay.Length != 0)
            {
                foreach (var item in mousRay)
                {
                    // The first hit tagged GridItem whose grid is unlocked and marked IsGrid wins;
                    // later hits are ignored.
                    if (item.transform.CompareTag("GridItem"))
                    {
                        var temp = item.transform.GetComponent<GridItem>();
                        if (!temp.gridInfo.IsLock && temp.gridInfo.IsGrid)
                        {
                            currentGrid = temp;
                            break;
                        }
                    }
                }
            }
        
            // Removal needs an item whose IsEradicate equals 1 on a grid that is not blocked.
            if (currentGrid != null && currentGrid.gridInfo.CurrentItem != null && currentGrid.gridInfo.CurrentItem.goods.goodsInfo.IsEradicate == 1 && !currentGrid.IsBlock)
            {
                gridSprite.color = canNotRemoveCol;
                isCanRemove = true;
            }
        
            var pos = Singleton<GameManager>.Ins.gameCamera.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            transform.position = pos;
        
            // PlayMoveAnimation runs only when the grid under the pointer changes, including
            // changes to or from null.
            if (lastGrid != currentGrid)
            {
                lastGrid = currentGrid;
                PlayMoveAnimation();
            }
        }
    }
}
