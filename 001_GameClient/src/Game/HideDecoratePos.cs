using System;

namespace Game
{
    /// <summary>
    /// A decoration position a room hides while decorating: wholly, or only the part between
    /// HideXMin and HideXMax (IsHideHalf, passed to the sprites' material).
    /// </summary>
    [Serializable]
    public class HideDecoratePos
    {
        public DecoratePos decoratePos;
        public bool IsHideHalf;
        public float HideXMin;
        public float HideXMax;
    }

    /// <summary>
    /// Marks an enum field to be edited as a set of flags.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumFlagAttribute : UnityEngine.PropertyAttribute
    {
    }
}
