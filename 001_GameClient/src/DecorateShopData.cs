/*
 * Turns a table row into one shop entry: it reads the ID, unlock level and shop probability, then
 * picks a single currency and price from the diamond and point price columns. Two bind methods
 * read the same columns and differ only in the Caption they set: Free for trim rows, Fixed for
 * decorate item rows. GetResourceSprite later uses that Caption to choose which Home lookup
 * supplies the picture, so the bind method chosen decides where the sprite comes from. ItemAmount
 * and LimitCount keep their default of 1 because neither bind method sets them.
 */
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.JsonLiteDB;
using GameClient;

public class DecorateShopData  
{
    public int ID;
    public int ItemAmount = 1;
    public int UnLockLevel;
    public int ItemID;
    public float Price;
    public ItemType Currency;
    public GameClient.CaptionType Caption;

    public int LimitCount = 1;
    public int UnLockRoom;

    //获取出现的几率
    public int Probability;
    /// <summary>
    /// Use for trim rows; the Free caption makes GetResourceSprite fetch the image through
    /// GetTrimData.
    /// </summary>
    public void BindDecorateShopDataByTrimItem(JsonLiteDB.TableReader reader)
    {
        ID = reader["ID"].OptInt();
        UnLockLevel = reader["UnlockLevel"].OptInt();
        Probability = reader["ShopProbability"].OptInt();
        int dollar = reader["BuyWithDiamonds"].OptInt();
        int point = reader["BuyWithPoints"].OptInt();
        // Both columns at -1 marks the item as not for sale (Unknown, price -1). Otherwise the
        // larger value wins and a tie goes to points: diamonds -1 and points 200 gives
        // DecoratePoint at 200, and diamonds 50 and points -1 gives Diamond at 50.
        if (dollar == -1 && point == -1)
        {
            Currency = ItemType.Unknown;
            Price = -1;
        }
        else if (dollar > point)
        {
            Currency = ItemType.Diamond;
            Price = dollar;
        }
        else
        {
            Currency = ItemType.DecoratePoint;
            Price = point;
        }
        Caption = GameClient.CaptionType.Free;
    }

    /// <summary>
    /// Same parsing as the trim variant, but the Fixed caption routes GetResourceSprite to
    /// GetDecorateItemData(ID).GetThumbnail().
    /// </summary>
    public void BindDecorateShopDataByDecorateItem(JsonLiteDB.TableReader reader)
    {
        ID = reader["ID"].OptInt();
        UnLockLevel = reader["UnlockLevel"].OptInt();
        Probability = reader["ShopProbability"].OptInt();
        int dollar = reader["BuyWithDiamonds"].OptInt();
        int point = reader["BuyWithPoints"].OptInt();
        if (dollar == -1 && point == -1)
        {
            Currency = ItemType.Unknown;
            Price = -1;
        }
        else if (dollar > point)
        {
            Currency = ItemType.Diamond;
            Price = dollar;
        }
        else
        {
            Currency = ItemType.DecoratePoint;
            Price = point;
        }
        Caption = GameClient.CaptionType.Fixed;

    }

    /// <summary>
    /// 获取出售Trim对应的图片
    /// </summary>
    /// <returns></returns>
    public Sprite GetResourceSprite(string from=null)
    {
        // Caption is the only thing that separates trim entries from decorate item entries, so a
        // new Caption value falls into the decorate item branch.
        if (Caption == GameClient.CaptionType.Free)
        {
            return GameClient.Client.Ins.Home.GetTrimData(ID).GetResourceSprite(0,false,from);
        }
        else
        {
            return GameClient.Client.Ins.Home.GetDecorateItemData(ID).GetThumbnail();
        }
    }



}
