using UI;
using UnityEngine;

public class IceGiftIcon : MonoBehaviour
{
    public ActivityCountDownItem countDownItem;
    // Start is called before the first frame update
    void Start()
    {
        // The end time is read once at Start. Later changes are not picked up.
        countDownItem.SetEndTime(GameClient.Client.Ins.Activity.IceGiftEndTime);
    }
}
