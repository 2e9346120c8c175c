/*
 * One reward entry in the sprite-map dialog for a sub-island item. SetData fills in the item's
 * name and icon, then CheckUnlock sets the lock mark, grey icon and reward button from the item's
 * SpriteMapInfo. Tapping an available reward plays a brief effect, claims the reward, flies coins
 * from this entry, refreshes the dialog's red-dot state and saves local data.
 */
using System.Collections;
using UnityEngine;
using XUI;
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine.UI;

public class MapSmallItemForFish : MonoBehaviour
{
    public Text name;
    public Image icon;
    public GameObject lockedIcon;
    public GameObject reward;
    public GameObject rewardLight;
    public GameObject clickFx;
    public GameObject itemNode;

    private int itemId;
    private int rewardCoins;

    public void SetData(SpriteMapTagType type, int Level, int ItemID, int RewardNum, int MarkID, int index, int SeriesIndex)
    {
        // Of the given values, only the reward amount and the item id are stored. The id is then
        // used for the name, icon and unlock lookup.
        rewardCoins = RewardNum;
        itemId = ItemID;

        SubItemData subItemData = Client.Ins.SubItem[itemId];
        name.text = Client.Ins.SubIsland.GetSubItemLocalizedName(itemId);
        icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(subItemData.Img);
        icon.SetNativeSize();
        CheckUnlock();
    }

    private void CheckUnlock()
    {
        // If no SpriteMapInfo exists for the item, the lock and reward objects stay as they were.
        if (Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(itemId, out SpriteMapInfo itemInfo))
        {
            lockedIcon.SetActive(!itemInfo.IsUnLock);
            icon.SetGreyMaterail(!itemInfo.IsUnLock);
            
            // A reward can be claimed only once the item is unlocked and its reward has not been
            // taken. The item node and the reward button swap visibility, and the light effect
            // plays only while the reward is available.
            bool canGetReward = itemInfo.IsUnLock && !itemInfo.IsGetReward;
            itemNode.SetActive(!canGetReward);
            reward.SetActive(canGetReward);
            if (canGetReward)
            {
                EffectManager.Ins.LightAction(rewardLight.transform);
            }
        }
    }

    public void ClickGetReward()
    {
        // Nothing happens unless the reward button is showing.
        if (reward.activeSelf == false) return;
        clickFx.SetActive(true);
        StartCoroutine(StopClickFX());

        itemNode.SetActive(true);
        reward.SetActive(false);

        // The UI swaps back before RecivedReward's result is known, so a false result leaves the
        // reward hidden with no coins given, no red-dot refresh and no save.
        bool result = Client.Ins.SpriteMap.RecivedReward(itemId);
        if (!result)
        {
            return;
        }
        Client.Ins.Player.AddCoinFly(rewardCoins, transform != null, transform);
        SpriteMapDialog.Ins.TagRedState();
        Client.Ins.SaveLocalGameData();
    }

    private IEnumerator StopClickFX()
    {
        // Hides the click effect after 0.5 s. Unity stops the coroutine if this GameObject is
        // deactivated first.
        yield return new WaitForSeconds(0.5f);
        clickFx.SetActive(false);
    }
}
