/*
 * A guide-only want item: during guide 26 step 3 a click advances the guide, asks record lists to
 * refresh and greys the icon; at any other step the click has no effect.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SweetFriendGuideWantUI : MonoBehaviour
    {
        public Image Icon;
        public void OnClick()
        {
            if (Client.Ins.Guide.Guide26.IsStayGuide(3))
            {
                Client.Ins.Guide.Guide26.NextGuide();
                InventionModule.RefreshRecordItems?.Trigger();
                UGUIGrey.SetGreyMaterail(Icon, true);
            }
        }
    }
}
