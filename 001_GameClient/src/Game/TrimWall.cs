/*
 * A wall decoration built on Trim that keeps separate placement grids and colliders for the front
 * wall and the right wall, and picks a set by the current wall's wallType. While the piece is
 * dragged in editor state, each cell of the chosen set checks the wall at the piece position plus
 * its offset, at the piece's height. The cell colours itself green or red and folds the result
 * into CanPutOntoWall. Any other wall type logs an error and changes no grid or collider.
 * PutDownAnim plays a short scale pop on the image and keeps its horizontal flip.
 */
using DG.Tweening;
using XUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UI;

namespace Game
{
    public class TrimWall : Trim
    {
        //前墙带碰撞体的父对象
        public GameObject obj_ColliderFront;
        //右墙带碰撞体的父对象
        public GameObject obj_ColliderRight;
        //前墙摆设栅格的父对象
        public GameObject obj_TrimGridFront;
        //右墙摆设栅格的父对象
        public GameObject obj_TrimGridRight;
        //前墙摆设栅格数组
        public TrimGrid[] TrimGridArr_FrontWall;
        //右墙摆设栅格数组
        public TrimGrid[] TrimGridArr_RightWall;

        /// <summary>
        /// Put-down pop sequence; each PutDownAnim call replaces it with a new one.
        /// </summary>
        private Sequence anim_Sacle;

        public override void PutDownAnim()
        {
            base.PutDownAnim();

            anim_Sacle = DOTween.Sequence();
            // Height 0 pops uniformly to 1.2, while other heights stretch to 0.83 by 1.2 instead;
            // both take 0.16 + 0.1 = 0.26s and play the sound when they settle.
            if (curTrimData.Height == 0)
            {
                // A negative X scale marks a mirrored image, so the targets keep the minus sign to
                // preserve the flip.
                if (imgTrim.transform.localScale.x > 0)
                {
                    //压缩放大回弹动画
                    anim_Sacle.Append(imgTrim.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.16f).SetEase(Ease.InQuad)).Append(imgTrim.transform.DOScale(1f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                    {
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
                anim_Sacle.Append(imgTrim.transform.DOScale(new Vector3(0.83f, 1.2f, 1f), 0.16f).SetEase(Ease.InQuad)).Append(imgTrim.transform.DOScale(1f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    // Unlike the floor version, this branch has no squash tail or vertical hop,
                    // and the sound ends the sequence.
                    AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.LayUp);
                }));
            }
            else
            {
                //压缩放大回弹动画
                anim_Sacle.Append(imgTrim.transform.DOScale(new Vector3(-0.83f, 1.2f, 1f), 0.16f).SetEase(Ease.InQuad)).Append(imgTrim.transform.DOScale(new Vector3(-1f, 1f, 1f), 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.LayUp);
                }));
            }
        }
        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            // The grids are recoloured only in editor state; otherwise only the base drag handling
            // runs.
            if (!isInEditorState)
                return;

            RefreshGrids();
        }
        public override void RefreshGrids()
        {
            base.RefreshGrids();

            CanPutOntoWall = true;    //默认值为true，折叠到栅格里是否可放置的返回值onGridState中去

            // Only the grid set for the current wall face is shown and tested, and the other set
            // is hidden.
            if (curWall.wallType == WallType.WallFront)
            {
                obj_TrimGridFront.SetActive(true);
                obj_TrimGridRight.SetActive(false);

                int gridLength = TrimGridArr_FrontWall.Length;
                for (int i = 0; i < gridLength; i++)
                {
                    // Example: a piece at (2,1) with a cell offset of (0,1) tests wall cell (2,2)
                    // at the piece's height; any blocked cell leaves CanPutOntoWall false.
                    bool onGridState = curWall.CanPutIntoGrid(PosX + TrimGridArr_FrontWall[i].PosX, PosY + TrimGridArr_FrontWall[i].PosY, curTrimData.Height);
                    CanPutOntoWall &= onGridState;
                    TrimGridArr_FrontWall[i].SetGridState(onGridState);
                }
            }
            else if (curWall.wallType == WallType.WallRight)
            {
                obj_TrimGridFront.SetActive(false);
                obj_TrimGridRight.SetActive(true);

                int gridLength = TrimGridArr_RightWall.Length;
                for (int i = 0; i < gridLength; i++)
                {
                    bool onGridState = curWall.CanPutIntoGrid(PosX + TrimGridArr_RightWall[i].PosX, PosY + TrimGridArr_RightWall[i].PosY, curTrimData.Height);
                    CanPutOntoWall &= onGridState;
                    TrimGridArr_RightWall[i].SetGridState(onGridState);
                }
            }
            else
                Debug.LogError("挂错墙壁");
        }
        public override void HideGridsAndCollider()
        {
            base.HideGridsAndCollider();
            // Both wall faces are hidden regardless of the current wall type.
            obj_TrimGridFront.SetActive(false);
            obj_TrimGridRight.SetActive(false);
            obj_ColliderFront.SetActive(false);
            obj_ColliderRight.SetActive(false);
        }
        public override void RefreshCollider()
        {
            base.RefreshCollider();

            // The collider follows the same wall-face choice as RefreshGrids.
            if (curWall.wallType == WallType.WallFront)
            {
                obj_ColliderFront.SetActive(true);
                obj_ColliderRight.SetActive(false);
            }
            else if (curWall.wallType == WallType.WallRight)
            {
                obj_ColliderFront.SetActive(false);
                obj_ColliderRight.SetActive(true);
            }
            else
                Debug.LogError("挂错墙壁");
        }
    }
}
