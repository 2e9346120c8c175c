/*
 * Dims the main background while the main board is covered and restores it afterwards. Cover sets
 * the flower and word images to 58% alpha and deactivates everything in hide; resume reverses
 * both.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace UI {
    public class MainBGManager : Singleton<MainBGManager> {
        public Image flower;
        public Image word;
        [ReorderableList]
        public GameObject[] hide;
        public void onMainBoardCover() {
            flower.color = new Color(1f, 1f, 1f, 0.58f);
            word.color = new Color(1f, 1f, 1f, 0.58f);
            // A null entry in hide would throw here and stop the remaining objects from being
            // hidden.
            foreach (var h in hide) {
                h.SetActive(false);
            }
        }

        public void onMainBoardResume() {
            flower.color = Color.white;
            word.color = Color.white;
            foreach (var h in hide) {
                h.SetActive(true);
            }
        }
    }
}
