/*
 * Defines world-map kinds, map shops, map marks and tags, shop item kinds and unlock kinds. Each
 * enum starts at a 0 member (Null or NUll), which is also its default.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace GameClient
{
    //大地图类别
    public enum SpriteMapNameType
    {
        Null = 0,
        MainSpriteMap = 1,
        MysteriousSpriteMap = 2,  //仙境大地图
    }

    //大地图商店类型
    public enum ShopNameType
    {
        Null = 0,
        MainShop = 1,
        MysteriousShop = 2,  //仙境大地图
    }

    //地图标记类型 
    public enum SpriteMapMarkType
    {
        NUll = 0,
        Hammer = 1,
        Hand = 2,
        Basket = 3,
        /// <summary>
        /// None and Empty are other names for NUll, so all three are 0.
        /// </summary>
        None = NUll,
        Empty = NUll,
    }

    //地图物品类型 	
    public enum SpriteMapTagType
    {
        Null = 0,
        PeopleMap = 1,
        MaterialMap = 2,
        BuildMap = 3,
        ResourcesMap = 4,
        BoxMap = 5,
        CurrentyMap = 6,
        Fish = 7,
        /// <summary>
        /// ItemsShop is 10 here but 5 in ShopsType, so a cast between the two enums does not carry
        /// it across by name.
        /// </summary>
        ItemsShop = 10, //道具商店类型
        /// <summary>
        /// NpcAndHuman and HumanSprite are other names for PeopleMap, so all three are 1.
        /// </summary>
        NpcAndHuman = PeopleMap,
        HumanSprite = PeopleMap,
    }

    //物品类型
    public enum ShopsType
    {
        Null = 0,
        MaterialShop = 1,
        BuildShop = 2,
        SpecialShop = 3,
        ItemsShop = 5,
        None = Null,
    }

    //解锁物品类型
    public enum SpriteMapUnLockItemsType
    {
        Null = 0,
        Item = 1,
        Human = 2,
        Build = 3,
    }
}
