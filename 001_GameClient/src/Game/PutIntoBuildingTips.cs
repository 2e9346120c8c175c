/*
 * Plain marker tip with no data: RefreshInfo activates the object and Despawn deactivates it.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;

namespace Game
{
    public class PutIntoBuildingTips : MonoBehaviour
    {
        public void RefreshInfo()
        {
            gameObject.SetActive(true);
        }

        public void Despawn()
        {
            gameObject.SetActive(false);
        }
    }
}
