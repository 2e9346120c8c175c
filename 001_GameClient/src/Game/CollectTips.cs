/*
 * Shows a collect popup with a coin amount, and on confirm destroys the popup object and runs a
 * stored callback once. RefreshInfo shows the popup, writes the amount to the text and stores the
 * callback and count. It also runs an optional setup action on the spot. ClickOnConfirm ignores
 * taps while the client's guide is active.
 */
using DG.Tweening;
using GameClient;
using System;
using TMPro;
using UnityEngine;

namespace Game
{
    public class CollectTips : SingletonTips
    {
        /// <summary>
        /// Callback run on confirm. It is cleared after it runs, so it fires at most once per
        /// RefreshInfo.
        /// </summary>
        private Action action;
        private int coinCount;
        public TextMeshPro text_Count;

        public void RefreshInfo(int Amount, Action callBack, Action setAlpha)
        {
            Show();
            RefreshCoinAmount(Amount);
            action = callBack;
            coinCount = Amount;

            // setAlpha runs right away rather than being stored, so it acts on a tip that Show has
            // already been called on.
            if (setAlpha != null)
            {
                setAlpha();
            }
            setAlpha = null;
        }

        private void RefreshCoinAmount(int Amount)
        {
            text_Count.text = Amount.ToString();
        }

        private void RefreshSortOrderUGUI(int sortOrder)
        {
            transform.GetComponent<Canvas>().sortingOrder = sortOrder;
            transform.GetComponent<Canvas>().sortingLayerName = "Item";
        }

        /// <summary>
        /// Gives the root sprite the given order, each direct child sprite order+1, and each child
        /// mesh order+1+index, which lifts meshes above the sprites. For example, order 10 and
        /// index 2 give child sprites 11 and child meshes 13. Grandchildren are not visited.
        /// </summary>
        private void ChangeSortingOrderUGUI(Transform com, int order, int index)
        {
            if (com.GetComponent<SpriteRenderer>() != null)
            {
                com.GetComponent<SpriteRenderer>().sortingOrder = order;
            }

            for (int i = 0; i < com.childCount; i++)
            {
                if (com.GetChild(i).GetComponent<SpriteRenderer>() != null)
                {
                    com.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = order + 1;
                }

                if (com.GetChild(i).GetComponent<MeshRenderer>() != null)
                {
                    com.GetChild(i).GetComponent<MeshRenderer>().sortingOrder = order + 1 + index;
                }
            }
        }

        public override void ClickOnConfirm()
        {
            Client i = GameClient.Client.Ins;
            // Returning here leaves the popup open and the callback still stored.
            if (i.Guide.IsGuiding)
            {
                //引导未完成，不能点击
                return;
            }

            // Destroy takes effect at the end of the frame, so the callback below still runs with
            // this component alive.
            UnityEngine.Object.Destroy(gameObject);
            action?.Invoke();
            action = null;
        }

        public override void Despawn()
        {
            base.Despawn();
        }
    }
}
