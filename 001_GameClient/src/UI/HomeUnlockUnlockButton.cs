/*
 * Clickable marker for a decorate position. It switches between locked and unlocked backgrounds,
 * can show a level number, and forwards both of its click handlers to the DecoratePos passed to
 * Init.
 */
using UnityEngine;
using TMPro;

namespace UI
{
    public class HomeUnlockUnlockButton : MonoBehaviour
    {
        public GameObject BG_Lock;
        public GameObject BG_Unlock;
        public TextMeshPro txt_UnlockUnlockLevel;

        Game.DecoratePos curDecoratePos;
        public bool IsUnlockUnlockUnlock;

        public void Init(Game.DecoratePos decoratePos)
        {
            curDecoratePos = decoratePos;
        }

        public void Init(Game.DecoratePos decoratePos, int Level)
        {
            curDecoratePos = decoratePos;
            txt_UnlockUnlockLevel.text = Level.ToString();
        }

        /// <summary>
        /// Stores the state in IsUnlockUnlockUnlock and keeps exactly one of the two backgrounds
        /// active.
        /// </summary>
        public void SetUnlockState(bool isUnlock)
        {
            IsUnlockUnlockUnlock = isUnlock;

            BG_Lock.SetActive(!isUnlock);
            BG_Unlock.SetActive(isUnlock);
        }


        /// <summary>
        /// Init must run before either click handler, or curDecoratePos is still null.
        /// </summary>
        public void OnBtnLevelLockClick()
        {
            curDecoratePos.OnBtnUnlockUnlockLevelClick();
        }

        public void OnBtnProposeLockClick()
        {
            curDecoratePos.OnBtnUnlockUnlockPreposeClick();
        }

    }
}
