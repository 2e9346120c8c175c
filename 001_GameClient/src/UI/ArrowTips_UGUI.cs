/*
 * Spawns an arrow tip prefab through TipsManager under a target RectTransform, sets its direction,
 * and can schedule its destruction. It places the tip either on the target's pivot or shifted onto
 * one of the target's edges, then starts an endless up-and-down bob on the prefab's first child.
 * Each call works on its own new instance, so the static entry point and the private offset helper
 * share no state.
 */
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;

namespace UI
{
    public class ArrowTips_UGUI : ArrowTips
    {
        /// <summary>
        /// Where the arrow points, as the direction numbers of ArrowTips.ArrowDirection; SetOffset puts
        /// it on the target's opposite edge.
        /// </summary>
        public new enum ArrowDirection
        {
            South = (int)Direction.Down,
            North = (int)Direction.Up,
            West = (int)Direction.Left,
            East = (int)Direction.Right,
            SouthWest = (int)Direction.LeftDown,
            NorthWest = (int)Direction.LeftUp,
            NorthEast = (int)Direction.RightUp,
            SouthEast = (int)Direction.RightDown,
        }

        /// <summary>
        /// A nonzero time is added to TimeUtil.Timestamp, so it uses that timestamp's units. With
        /// time 0 no timer is added and the tip stays until something else destroys it.
        /// </summary>
        public static void Show_UGUI(RectTransform targetTrans, int direction, int time = 0, bool arrowToOutLine = false)
        {
            var arrowTipOBJ =
                Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/ArrowTips_UGUI_New", targetTrans);
            var arrowTip = arrowTipOBJ.GetComponent<ArrowTips_UGUI>();
            arrowTip.ArrowDirection(direction);
            if (time != 0)
            {
                Utility.Ins.AddTimer(TimeUtil.Timestamp + time, () => { Destroy(arrowTip.gameObject); });
            }

            Vector2 listInBoardOffset;
            if (arrowToOutLine)
            {
                // The offset is half of sizeDelta in the target's local units. For example, North
                // with size (200, 100) gives (0, -50).
                arrowTip.SetOffset(direction, targetTrans.sizeDelta, out listInBoardOffset);
            }
            else
            {
                listInBoardOffset = Vector2.zero;
            }

            // TransformPoint turns the local offset into a world position, so with a zero offset
            // the tip sits exactly on the target's pivot.
            var copyPos = targetTrans.TransformPoint(listInBoardOffset);
            arrowTipOBJ.transform.position = copyPos;
            RectTransform rt = arrowTipOBJ.transform.GetChild(0) as RectTransform;
            // The first child eases 20 local units down and back up, 0.5 s each way, and
            // SetLoops(-1) repeats the pair forever.
            DOTween.Sequence().Append(rt.DOLocalMoveY(-20, 0.5f).SetEase(Ease.InBack))
                .Append(rt.DOLocalMoveY(0, 0.5f).SetEase(Ease.InBack)).SetLoops(-1);
        }

        /// <summary>
        /// Clears Word if it is set, then hands the tip to Despawn.
        /// </summary>
        public void DespawnUITip()
        {
            if (Word)
            {
                Word = false;
            }

            Despawn();
        }

        /// <summary>
        /// Diagonals shift on both axes and any other direction value falls to the default zero
        /// offset. For example, SouthEast with size (100, 60) gives (-50, 30).
        /// </summary>
        private void SetOffset(int direction, Vector2 size, out Vector2 offset)
        {
            switch (direction)
            {
                case (int)ArrowDirection.North:
                    offset = new Vector2(0, -size.y / 2);
                    break;
                case (int)ArrowDirection.South:
                    offset = new Vector2(0, size.y / 2);
                    break;
                case (int)ArrowDirection.East:
                    offset = new Vector2(-size.x / 2, 0);
                    break;
                case (int)ArrowDirection.West:
                    offset = new Vector2(size.x / 2, 0);
                    break;
                case (int)ArrowDirection.NorthEast:
                    offset = new Vector2(-size.x / 2, -size.y / 2);
                    break;
                case (int)ArrowDirection.NorthWest:
                    offset = new Vector2(size.x / 2, -size.y / 2);
                    break;
                case (int)ArrowDirection.SouthWest:
                    offset = new Vector2(size.x / 2, size.y / 2);
                    break;
                case (int)ArrowDirection.SouthEast:
                    offset = new Vector2(-size.x / 2, size.y / 2);
                    break;
                default:
                    offset = Vector2.zero;
                    break;
            }
        }
    }
}
