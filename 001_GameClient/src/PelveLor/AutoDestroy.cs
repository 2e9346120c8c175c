/*
 * Destroys its GameObject delay seconds after Start. When ignoreTimeScale is set the wait uses
 * real time, so a pause or slow motion does not stretch it.
 */
using System.Collections;
using UnityEngine;

namespace PelveLor
{
    public class AutoDestroy : MonoBehaviour
    {
        public float delay = 5f;
        public bool ignoreTimeScale;

        IEnumerator Start()
        {
            if (ignoreTimeScale) yield return new WaitForSecondsRealtime(delay);
            else yield return new WaitForSeconds(delay);
            Destroy(gameObject);
        }
    }
}
