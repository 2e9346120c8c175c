/*
 * Drifts its object toward a lower-right end point and returns the Target to the pool once it
 * passes. After that it asks FloaterManager for new goods when the shared CreateGoodsCount reaches
 * zero. The owner calls InitialModule with the end point and its own transform before Update runs.
 */
using GameClient;
using HedgehogTeam.EasyTouch;
using UI;
using UnityEngine;
using XUI;

namespace Game
{
    public class FlotageAutoMove : Singleton<FlotageAutoMove>
    {
        Vector3 EndPos;
        Transform Target;
        bool IsClick;

        public static bool IsCreateNewGoodsAuto = false;

        public void InitialModule(Vector3 endpos, Transform target, int goodsID)
        {
            EndPos = endpos;
            Target = target;
        }

        public void ResetIsClick(bool isclick)
        {
            IsClick = isclick;
        }

        void Update()
        {
            // Drifting pauses while the main menu dialog is overlaid or any ModTask UI is open.
            if (XUI.UIMod<ModMenu>.Ins != null && XUI.UIMod<ModMenu>.Ins.IsOverlayMainDialog() ||
                XUI.UIMod<ModTask>.Ins.Count > 0)
            {
                return;
            }
            // A fixed step of 0.01 units per frame in x and -0.01 in y, so drift speed follows the
            // frame rate.
            transform.position += new Vector3(0.01f, -0.01f, 0);
            // Either axis passing its bound ends the drift; with end (32, -35) it stops once x
            // exceeds 32 even if y is still above -35.
            if (transform.position.x > EndPos.x || transform.position.y < EndPos.y)
            {
                SmoothFollow.Ins.IsCanMove = true;
                Despawn();
            }

        }
        void Despawn()
        {
            // Acts only when Target carries a FlotageAutoMove: it zeroes Target's position, pools
            // it, decrements the shared count and may request a new batch.
            if (Target.transform.GetComponent<FlotageAutoMove>() != null)
            {
                Target.transform.position = Vector3.zero;
                if (Target != null)
                {
                    GameManager.Ins.ObjectPool.Despawn(Target.gameObject);
                }
                FloaterManager.CreateGoodsCount--;
                ResetCreateGoods();

            }
        }

        /// <summary>
        /// Returns while goods are still counted; otherwise it clamps a negative count to zero,
        /// stamps CreateTime and asks FloaterManager for new goods.
        /// </summary>
        public void ResetCreateGoods()
        {
            if (FloaterManager.CreateGoodsCount > 0)
            {
                return;
            }
            FloaterManager.CreateGoodsCount = 0;
            Client.Ins.Flotage.CreateTime = SUtility.Stamp_NowDateTime;
            FloaterManager.Ins.CreateGoods();
        }
    }
}
