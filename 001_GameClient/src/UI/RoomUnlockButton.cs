/*
 * Lock marker for a room. Init stores the room and shows its unlock level, and a click forwards to
 * that room's OnBtnUnlockClick.
 */
using UnityEngine;
using TMPro;

namespace UI
{
    public class RoomUnlockButton : MonoBehaviour
    {
        public TextMeshPro txt_UnlockLevel;

        Game.Room curRoom;

        public void Init(Game.Room room, int Level)
        {
            curRoom = room;
            txt_UnlockLevel.text = Level.ToString();
        }

        public void OnBtnLockClick()
        {
            curRoom.OnBtnUnlockClick();
        }
    }
}
