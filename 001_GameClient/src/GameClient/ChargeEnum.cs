namespace GameClient
{
    /// <summary>
    /// A reward of the charge packs (first charge, limited pack, month card, newbie tasks). The
    /// number is the id the reward is given by: 1 gold, 2 diamond, 4 energy (ids of the Item
    /// table); a merge item id (type * 100 + level, e.g. seed box level 1 is 140101) for the
    /// board items; a decoration id (below 1100000) or trim id for the home items. The two
    /// ChargeItem copies name the three fixed icons differently (gold/diamond/workerList7 and
    /// charge_energy/charge_free_auto/charge_manual): those names share a number.
    /// </summary>
    public enum ChargeEnum
    {
        Null = 0,
        gold = 1,
        diamond = 2,
        power = 4,
        Diamond = diamond,

        //棋盘物品 (MergeForestItemType * 100 + 等级)
        gold6 = 100106,
        diamond4 = 100204,
        diamond5 = 100205,
        boxSeed1 = 140101,
        boxSeed2 = 140102,
        boxSeed3 = 140103,
        boxTreasure1 = 140201,
        boxTreasure2 = 140202,
        heroBox = 140401,
        magicCrystal2 = 150102,
        magicCrystal3 = 150103,
        fastWorker = 160201,
        workerList7 = 160207,
        boxchipAdornmentNormal2 = 500102,
        boxAdornmentNormal = 510101,
        boxAdornmentRare = 510201,

        //装饰物
        gorgeousStaircase = 1000101,
        catTeaserStick = 1000102,
        puzzleGrid = 1000103,
        cello = 1000104,
        clothesHanger = 1000105,
        piano = 1000106,
        blueTeaTrolley = 1000107,
        lightMusicalInstrument = 1000108,
        frame3 = 1000109,
        bookshelf = 1000110,

        charge_energy = gold,
        charge_free_auto = diamond,
        charge_manual = workerList7,
    }
}
