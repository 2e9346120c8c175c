using Spine.Unity;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The worker shown at a job: plays the build or the work loop (the fast worker has its own
    /// loop) and keeps the sort order of the item it works on.
    /// </summary>
    public class WorkerSpine : MonoBehaviour
    {
        public SkeletonAnimation spine;
        public string buildAnimation = "build";
        public string workAnimation = "work";
        public string fastAnimation = "fastwork";

        public bool IsBuild { get; private set; }
        public bool IsFast { get; private set; }
        public int SortOrder { get; private set; }

        public void ShowWorker(bool isBuild, int sortOrder, bool isFast)
        {
            IsBuild = isBuild;
            IsFast = isFast;
            SortOrder = sortOrder;
            gameObject.SetActive(true);
            if (spine == null)
                spine = GetComponentInChildren<SkeletonAnimation>();
            if (spine != null && spine.AnimationState != null)
            {
                string anim = isFast ? fastAnimation : (isBuild ? buildAnimation : workAnimation);
                spine.AnimationState.SetAnimation(0, anim, true);
            }
        }
    }
}
