/*
 * A floor decoration built on Trim that keeps two sets of placement grids and colliders, one for
 * the normal footprint and one for the rotated footprint. The rotated sets are used only when the
 * inherited isRotate flag is set and the piece is not square (SizeX != SizeY); square pieces
 * always use the normal sets. While the piece is dragged in editor state, each cell asks the
 * current wall whether the piece position plus the cell's offset is free at the piece's height.
 * The cell colours itself with the answer, which is also folded into CanPutOntoWall. PutDownAnim
 * plays a squash-and-bounce on the image and keeps its horizontal flip.
 */
using DG.Tweening;
using XUI;
using UnityEngine;
using System;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UI;
using GameClient;
using System.Linq;
using NaughtyAttributes;
using Random = UnityEngine.Random;

namespace Game
{
    public class TrimFloor : Trim
    {
        //带碰撞体的父对象
        public GameObject obj_Collider;
        //带碰撞体的父对象（翻转）
        public GameObject obj_ColliderRotate;
        //摆设栅格的父对象
        public GameObject obj_TrimGrid;
        //摆设栅格的父对象（翻转）
        public GameObject obj_TrimGridRotate;
        //摆设栅格数组
        public TrimGrid[] TrimGridArr;
        //摆设栅格数组（翻转）
        public TrimGrid[] TrimGridArrRotate;

        /// <summary>
        /// Sequence for the put-down bounce; each PutDownAnim call creates a new one.
        /// </summary>
        private Sequence anim_Sacle;

        public override void PutDownAnim()
        {
            base.PutDownAnim();

            // The resting local Y is captured first so the hop lands exactly where it started.
            float ori_PosY = imgTrim.transform.localPosition.y;
            anim_Sacle = DOTween.Sequence();
            // Height 0 gets a uniform pop to 1.2 and back to 1 (0.26s). Other heights stretch,
            // settle, squash and settle (0.32s) while hopping 0.5 up over 0.1s and back down over
            // the next 0.1s.
            if (curTrimData.Height == 0)
            {
                // A negative X scale means the image is mirrored, so the target scales keep the
                // minus sign to preserve the flip.
                if (imgTrim.transform.localScale.x > 0)
                {
                    //压缩放大回弹动画
                    anim_Sacle.Append(imgTrim.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16f).SetEase(Ease.InQuad)).Append(imgTrim.transform.DOScale(1f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        // The lay-up sound plays as the scale returns to rest, 0.16 + 0.1 = 0.26s
                        // into the sequence.
                        AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.LayUp);
                    }));
                }
                else
                {
                    //压缩放大回弹动画
                    anim_Sacle.Append(imgTrim.transform.DOScale(new Vector3(-1.2f, 1.2f, 1f), 0.16f).SetEase(Ease.InQuad)).Append(imgTrim.transform.DOScale(new Vector3(-1f, 1f, 1f), 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.LayUp);
                    }));
                }
            }
            else if (imgTrim.transform.localScale.x > 0)
            {
                //压缩放大回弹动画
                anim_Sacle.Append(imgTrim.transform.DOScale(new Vector3(0.83f, 1.2f, 1f), 0.1f).SetEase(Ease.OutQuad)).Append(imgTrim.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    // Here the sound fires at 0.2s, after the stretch settles and before the 0.12s
                    // squash-and-settle tail.
                    AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.LayUp);
                })).Append(imgTrim.transform.DOScale(new Vector3(1.12f, 0.9f, 1f), 0.06f).SetEase(Ease.OutQuad)).Append(imgTrim.transform.DOScale(new Vector3(1f, 1f, 1f), 0.06f)).Insert(0, imgTrim.transform.DOLocalMoveY(ori_PosY + 0.5f, 0.1f).SetEase(Ease.OutQuad)).Insert(0.1f, imgTrim.transform.DOLocalMoveY(ori_PosY, 0.1f).SetEase(Ease.InQuad));
            }
            else
            {
                //压缩放大回弹动画
                anim_Sacle.Append(imgTrim.transform.DOScale(new Vector3(-0.83f, 1.2f, 1f), 0.1f).SetEase(Ease.OutQuad)).Append(imgTrim.transform.DOScale(new Vector3(-1f, 1f, 1f), 0.1f).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.LayUp);
                })).Append(imgTrim.transform.DOScale(new Vector3(-1.12f, 0.9f, 1f), 0.06f).SetEase(Ease.OutQuad)).Append(imgTrim.transform.DOScale(new Vector3(-1f, 1f, 1f), 0.06f)).Insert(0, imgTrim.transform.DOLocalMoveY(ori_PosY + 0.5f, 0.1f).SetEase(Ease.OutQuad)).Insert(0.1f, imgTrim.transform.DOLocalMoveY(ori_PosY, 0.1f).SetEase(Ease.InQuad));
            }
        }
        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            // Outside editor state only the base drag handling runs, and the grids are not
            // recoloured.
            if (!isInEditorState)
                return;

            RefreshGrids();
        }
        public override void RefreshGrids()
        {
            base.RefreshGrids();

            CanPutOntoWall = true;    //默认值为true，折叠到栅格里是否可放置的返回值onGridState中去

            // A square piece looks the same when rotated, so it always uses the normal set, and
            // the rotated set is touched only for non-square pieces.
            if (!isRotate || curTrimData.SizeX == curTrimData.SizeY)
            {
                obj_TrimGrid.SetActive(true);
                if (curTrimData.SizeX != curTrimData.SizeY)
                    obj_TrimGridRotate?.SetActive(false);

                int gridLength = TrimGridArr.Length;
                for (int i = 0; i < gridLength; i++)
                {
                    // Example: a piece at (3,5) with a cell offset of (1,0) tests wall cell (4,5)
                    // at the piece's height. One blocked cell makes CanPutOntoWall false, while
                    // every other cell still gets its own colour.
                    bool onGridState = curWall.CanPutIntoGrid(PosX + TrimGridArr[i].PosX, PosY + TrimGridArr[i].PosY, curTrimData.Height);
                    CanPutOntoWall &= onGridState;
                    TrimGridArr[i].SetGridState(onGridState);
                }
            }
            else
            {
                obj_TrimGrid.SetActive(false);
                obj_TrimGridRotate?.SetActive(true);

                int gridLength = TrimGridArrRotate.Length;
                for (int i = 0; i < gridLength; i++)
                {
                    bool onGridState = curWall.CanPutIntoGrid(PosX + TrimGridArrRotate[i].PosX, PosY + TrimGridArrRotate[i].PosY, curTrimData.Height);
                    CanPutOntoWall &= onGridState;
                    TrimGridArrRotate[i].SetGridState(onGridState);
                }
            }
        }
        public override void HideGridsAndCollider()
        {
            base.HideGridsAndCollider();
            obj_TrimGrid.SetActive(false);
            obj_Collider.SetActive(false);

            // Square pieces never activate the rotated objects, so only non-square pieces need
            // them hidden.
            if (curTrimData.SizeX != curTrimData.SizeY)
            {
                obj_TrimGridRotate.SetActive(false);
                obj_ColliderRotate.SetActive(false);
            }
        }
        public override void RefreshCollider()
        {
            base.RefreshCollider();
            // The collider is chosen the same way as the grids in RefreshGrids: the rotated
            // collider is used only for a rotated, non-square piece.
            if (!isRotate || curTrimData.SizeX == curTrimData.SizeY)
            {
                obj_Collider.SetActive(true);
                if (curTrimData.SizeX != curTrimData.SizeY)
                    obj_ColliderRotate.SetActive(false);
            }
            else
            {
                obj_Collider.SetActive(false);
                obj_ColliderRotate.SetActive(true);
            }
        }
    }
}
