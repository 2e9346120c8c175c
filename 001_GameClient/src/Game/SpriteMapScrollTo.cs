/*
 * Data holder for a tip flag, tag ID, series index and type ID, all set once in the constructor.
 */
namespace Game
{
    public class SpriteMapScrollTo
    {
        public bool IsHadTip;
        public int TagID;
        public int SeriesIndex;
        public int TypeID;
        public SpriteMapScrollTo(bool isHadTip,int tagID, int seriesIndex,int typeID)
        {
            IsHadTip = isHadTip;
            TagID = tagID;
            SeriesIndex = seriesIndex;
            TypeID = typeID;
        }
    }
}
