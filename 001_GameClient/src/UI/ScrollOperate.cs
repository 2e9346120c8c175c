/*
 * Value type pairing a picture index with a click speed; the constructor sets both public fields.
 */
using GameClient;
using Google.Protobuf.Collections;
using UnityEngine.EventSystems;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Com.TheFallenGames.OSA.Core;
using UnityEngine;
using XUI;
using UnityEngine.UI;
using FX;
using DG.Tweening;

namespace UI
{
    public struct ScrollOperate
    {
        public int pictureIndex;
        public float clickSpeed;

        public ScrollOperate(int pictureIndex, float clickSpeed)
        {
            this.pictureIndex = pictureIndex;
            this.clickSpeed = clickSpeed;
        }
    }
}
