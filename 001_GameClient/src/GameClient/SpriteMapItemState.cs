/*
 * Pairs an unlocked flag with a border mark type for one item, as returned by
 * GetSpriteMapItemsState.
 */
namespace GameClient
{
    public class SpriteMapItemState
    {
        public bool IsUnLock; //是否解锁
        public SpriteMapMarkType SpriteMapMarkType; //边框状态

        public SpriteMapItemState(bool isUnLock, SpriteMapMarkType spriteMapMarkType)
        {
            IsUnLock = isUnLock;
            SpriteMapMarkType = spriteMapMarkType;
        }
    }
}
