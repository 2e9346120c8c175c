/*
 * Turns every GameObject in the assigned HideObjects array inactive or active together, one for
 * hiding and one for showing.
 */
using UnityEngine;

namespace UI{
    public class DisableAllChild : MonoBehaviour
    {
        public GameObject[] HideObjects;

        public void HideAllObjects()
        {
            foreach (var obj in HideObjects)
            {
                obj.SetActive(false);
            }
        }

        public void ShowAllObjects()
        {
            foreach (var obj in HideObjects)
            {
                obj.SetActive(true);
            }
        }
    }
}
