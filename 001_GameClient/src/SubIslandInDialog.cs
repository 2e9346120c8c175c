/*
 * Plays the island entry transition. It snaps the camera to size 6; after 0.5 s it centres on the
 * hero, plays the animation and zooms to the saved camera size over 1.45 s; then it closes the
 * cover and marks the map as loaded.
 */
using GameClient;
using UI;
using UnityEngine;
using XUI;

public class SubIslandInDialog : UIBehaviour
{
    public Animation ani;
    
    public static void Show()
    {
        ModTip.Ins.Cover(new[] { "UI/SubisLand/SubIslandInDialog" }, false);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        float savedScale = GameClient.Client.Ins.SubIsland.SavedCameraSize;
        SubIslandCamera.Ins?.Scale2(6f, 0f);
        Utility.Ins.Delay(() =>
        {
            SubIslandCamera.Ins?.Move2Position(Hero.Ins.transform.position, 0f);
            ani.Play();
            // A saved size of 0 or less means none was saved, so 4.3 is used instead.
            float fromScale = savedScale > 0f ? savedScale : 4.3f;
            SubIslandCamera.Ins?.Scale2(fromScale, 1.45f);
            
            Utility.Ins.Delay(() =>
            {
                ModTip.Ins.BackTo();
                GameClient.Client.Ins.SubIsland.loadMapDone = true;
            }, 1.45f);
        }, 0.5f);
    }
}
