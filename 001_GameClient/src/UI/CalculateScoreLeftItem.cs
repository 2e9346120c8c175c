/*
 * Score row that can hide its background, or reveal it with a horizontal wipe and show the score
 * text only once the wipe ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace UI {
    public class CalculateScoreLeftItem : MonoBehaviour
    {
        public GameObject BG;
        public Text TxtScore;

        public void HideBG()
        {
            BG.SetActive(false);
        }

        public void ShowBG(float animTime)
        {
            TxtScore.gameObject.SetActive(false);

            BG.SetActive(true);
            // Collapsed to zero width first, so DOScaleX grows it from nothing to full width over
            // animTime.
            BG.transform.localScale = new Vector3(0, 1, 1);
            BG.transform.DOScaleX(1, animTime).OnComplete(() => {
                TxtScore.gameObject.SetActive(true);
            });
        }
    }
}
