/*
 * Shows only the child at the given sibling position, hides all the others, and records that
 * position as nowState.
 */
using UnityEngine;

namespace UI
{
    public class State : MonoBehaviour
    {
        public int nowState;

        public void stateChange(int v)
        {
            int index = 0;
            foreach (Transform child in transform)
            {
                // An index outside the children hides them all and leaves nowState unchanged.
                if (index == v)
                {
                    nowState = v;
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
                index++;
            }
        }
    }
}
