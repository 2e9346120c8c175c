/*
 * Holds one reward entry: an item id, its level, its MergeForestItemType and the Sprite used to
 * draw it.
 */
using GameClient;
using UnityEngine;

namespace Game
{
    public class ItemRewardData
    {
        public int id;
        public int level;
        public MergeForestItemType type;
        public Sprite sprite;
        public ItemRewardData(int id,int level,MergeForestItemType type,Sprite sprite)
        {
            this.id = id;
            this.level = level;
            this.type = type;
            this.sprite = sprite;
        }
    }
}
