/*
 * Lets a button connect a social network account and remembers success in encrypted player prefs.
 * Awake greys the button while the saved flag is false. A successful connect clears the grey and
 * saves true; a failure shows a tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class SNSButton : MonoBehaviour
{
    public string snsName = "Facebook";

    Button snsButton;

    const string SnsState = "SNS_STATE";

    void Awake()
    {
        snsButton = this.GetComponent<Button>();
        snsButton.onClick.AddListener(OnBtnClick);

        bool isConnected = XPlugin.Security.PlayerPrefsAES.GetBool(SnsState, false);
        UGUIGrey.SetBtnDisableGrey(snsButton, !isConnected, false);
    }

    void OnBtnClick()
    {
        if (GameClient.Client.Ins != null)
        {
            GameClient.Client.Ins.Native.ConnectSNS(snsName, (args) =>
            {
                // A missing Status reads as false and is treated as a failure.
                if (args["Status"].OptBool(false))
                {
                    UGUIGrey.SetBtnDisableGrey(snsButton, false, false);
                    // The flag uses the fixed key SnsState, whatever snsName is.
                    XPlugin.Security.PlayerPrefsAES.SetBool(SnsState, true);
                }
                else
                {
                    global::CommonTip.Show("Connect Failed", false);
                }
            });
        }
    }

    void OnDestroy()
    {
        snsButton.onClick.RemoveAllListeners();
    }
}
