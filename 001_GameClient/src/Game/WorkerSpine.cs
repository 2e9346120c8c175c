using Spine.Unity;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The worker shown at a job: plays the build or the work loop (the fast worker has its own
    /// loop) and is drawn in front of the item it works on (sortOrder, the item's order).
    /// </summary>
    public class WorkerSpine : MonoBehaviour
    {
        public SkeletonAnimation spine;
        public string buildAnimation = "build";
        public string workAnimation = "work";
        public string fastAnimation = "fastwork";

        public void ShowWorker(bool isBuild, int sortOrder, bool isFast)
        {
            gameObject.SetActive(true);
            if (spine == null)
            {
                spine = GetComponentInChildren<SkeletonAnimation>();
            }
            if (spine == null)
            {
                return;
            }
            // In front of the item it works on; a caller that lifted it higher keeps that.
            var meshRenderer = spine.GetComponent<MeshRenderer>();
            if (meshRenderer != null && meshRenderer.sortingOrder <= sortOrder)
            {
                meshRenderer.sortingOrder = sortOrder + 1;
            }
            if (spine.AnimationState != null)
            {
                string anim = isFast ? fastAnimation : (isBuild ? buildAnimation : workAnimation);
                spine.AnimationState.SetAnimation(0, anim, true);
            }
        }
    }
}
