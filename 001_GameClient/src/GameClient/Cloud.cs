/*
 * Sets the cloud sprite's sorting order once at start from the sub-island's depth rule, using the
 * feet transform's height when it is assigned and the cloud's own position otherwise.
 */
using UnityEngine;
using GameClient;
using UnityEngine.UI;
using DG.Tweening;
using UI;

namespace GameClient
{
    public class Cloud : MonoBehaviour
    {
        public Transform FeetTr;
        public SpriteRenderer SRenderer;
        public PolygonCollider2D realBodyCollider;

        void Start()
        {
            float y = FeetTr != null ? FeetTr.position.y : transform.position.y;
            SRenderer.sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(y);
        }
    }
}
