/*
 * Builds one multi-line message giving each merchant entry's item id, tile position, showing state
 * and respawn time, then logs it through Debug.LogError.
 */
using System.Text;
using UnityEngine;

namespace GameClient
{
    public class GMSubIsland
    {
        private void LogMerchantInfo()
        {
            // The prefix is logged even when the list is empty.
            var sb = new StringBuilder("MerchantInfo->");
            foreach (var item in Client.Ins.SubIsland.merchantInfoList.Values)
            {
                sb.Append("itemId:").Append(item.itemId)
                    .Append(" tilePos:").Append(item.tilePos)
                    .Append(" isShowing:").Append(item.isShowing)
                    .Append(" Time:").Append(item.respawnTime).Append("\n");
            }
            Debug.LogError(sb.ToString());
        }
    }

}
