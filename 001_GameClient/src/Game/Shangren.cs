/*
 * NPC behaviour whose click opens the island shop in its main-scene mode.
 */
using GameClient;
using UI;

namespace Game
{
    public class ShangRen : NpcBehaviour
    {
        public override void OnClick()
        {
            SubisLandShopDialog.Show(SubIslandShopOpenType.MainScene);
        }
    }
}
