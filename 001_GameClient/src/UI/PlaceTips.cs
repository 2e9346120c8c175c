/*
 * After 0.2 s, moves place toward local y -0.2 in five one-second yoyo loops, then destroys its
 * own object.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;

namespace UI
{
    public class PlaceTips : MonoBehaviour
    {
        public Transform place;

        private void OnEnable()
        {
            Invoke(nameof(LoadUI), 0.2f);
        }

        private void LoadUI()
        {
            place.DOLocalMoveY(-0.2f, 1).SetLoops(5, LoopType.Yoyo).OnComplete(() => { Destroy(this.gameObject); });
        }
    }
}
