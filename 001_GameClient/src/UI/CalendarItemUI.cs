/*
 * Serializable data for calendar items: each activity pairs with a color and a name prefab, and
 * each color with its four arrow sprites.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Serializable lets Unity save this struct and show it as a field in the Inspector.
    /// </summary>
    [System.Serializable]
    public struct CalendarItemArrow
    {
        public CalendarItemColor Color;
        public Sprite ArrowLeft;
        public Sprite ArrowMiddle;
        public Sprite ArrowRight;
        public Sprite ArrowNotEnd;
    }

    public enum CalendarItemColor
    {
        Green = 0,
        Blue = 1,
        Purple = 2,
        Yellow = 3,
    }

    [System.Serializable]
    public struct CalendarItemData
    {
        public GameClient.ActivityType activityType;
        public CalendarItemColor ItemColor;
        public GameObject ItemNamePrefab;
    }
}
