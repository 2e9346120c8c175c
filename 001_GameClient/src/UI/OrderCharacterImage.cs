/*
 * Serializable pairing of a character id with its head sprite and UI image, editable in Unity's
 * Inspector.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [System.Serializable]
    public struct OrderCharacterImage
    {
        public int          characterID;    //角色ID
        public Sprite       spriteHead;     //图片 头像
        public Image        imgCharacter;   //角色UI
    }
}
