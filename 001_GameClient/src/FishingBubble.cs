/*
 * A map bubble that opens fishing when tapped. The first tap shows the fishing instructions, and
 * later taps enter fishing. It also sets its draw order from its Y position.
 */
using GameClient;
using UnityEngine;

public class FishingBubble : MonoBehaviour
{
    public SpriteRenderer Bg;
    public SpriteRenderer Icon;

    public void OnClickFish()
    {
        // Taps are ignored while the sub-island locks actions or clicks.
        if (Client.Ins.SubIsland.lockAction || Client.Ins.SubIsland.lockClick)
            return;
        Client.Ins.SubIsland.ClearDestroyTips();
        
        Client.Ins.SubIsland.ClearFadeAnim();
        // The guide flag is set before the dialog opens, so the instructions appear only once and
        // every later tap goes straight to EnterFishing.
        if (!Client.Ins.SubPlayer.FishGuideEnd)
        {
            Client.Ins.SubPlayer.FishGuideEnd = true;
            SubFishingInstructionDialog.Show(0, true);
        }
        else
        {
            Client.Ins.SubIsland.EnterFishing();
        }
    }

    public void SetSortingOrder()
    {
        // The background order comes from the world Y position, and the icon draws one order above
        // it.
        Bg.sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(transform.position.y);
        Icon.sortingOrder = Bg.sortingOrder + 1;
    }
}
