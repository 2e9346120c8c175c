/*
 * Flips one star between its gray and lit objects, so exactly one of them is active.
 */
using UnityEngine;

namespace UI
{
    public class Star : MonoBehaviour
    {
        public GameObject star_Gray;
        public GameObject star_Light;

        public void SetStarLigthState(bool state)
        {
            star_Gray.SetActive(!state);
            star_Light.SetActive(state);
        }
    }
}
