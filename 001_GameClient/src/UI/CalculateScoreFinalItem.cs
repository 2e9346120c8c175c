/*
 * Holds inspector references to a final score entry's icon and score text.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UI {
    public class CalculateScoreFinalItem : MonoBehaviour
    {
        public GameObject Icon;
        public Text TxtScore;
    }
}
