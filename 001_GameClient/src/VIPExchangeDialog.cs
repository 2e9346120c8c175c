/*
 * Popup that submits a typed order code for a VIP exchange reward. Typing trims the input and
 * drops characters in a fixed code range. The button is enabled only when the input is non-empty.
 * On submit, empty input and input not in the accepted format each show a tip. Otherwise the code
 * goes to the VIP module, and the field is cleared in its callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using GameClient;
using UI;
using XUI;
using FX;
using Util;

public class VIPExchangeDialog : SingleUiBehaviour<VIPExchangeDialog>
{
    public Transform main;
    public Image mask;

    public InputField inputField;
    public Image getRewardBtnImg;
    public Button getRewardBtn;
    public Text getRewardText;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/VIP/VIPExchangeDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow();
        EffectManager.Ins.PopupDialogShow(main, mask);
        // The button starts disabled until the input handler sees text.
        RefreshGetRewardBtn(false);
    }

    public void OnClickClose()
    {
        EffectManager.Ins.PopupDialogClose(main, mask, () => {
            UIMod<ModMenu>.Ins.Back();
        });
    }

    public void OnClickGetReward()
    {
        string input = inputField.text.Trim();
        if (GALTAVIOUtil.IsNullOrEmpty(input))
        {
            CommonTip.Show(LocalizedUtil.T("VIPEXCHANGEDIALOG_ONCLICKGETREWARD"));
            return;
        }
        if (!OrderIdIsValid(input))
        {
            CommonTip.Show(LocalizedUtil.T("VIPEXCHANGEDIALOG_ONCLICKGETREWARD_1"));
            return;
        }
        Client.Ins.VIP.GetExchangeReward(input, (exp) =>
        {
            // The input is cleared only when the request's callback runs.
            inputField.text = null;
        });
    }

    /// <summary>
    /// 示例(global uid match example)
    /// </summary>
    bool OrderIdIsValid(string input)
    {
        // Accepts only "GPA." followed by 4, 4, 4 and 5 digits joined by hyphens, such as
        // "GPA.1234-5678-9012-34567"; the anchors reject extra text.
        const string pattern = @"^GPA\.\d{4}-\d{4}-\d{4}-\d{5}$";
        return Regex.IsMatch(input, pattern);
    }

    private void RefreshGetRewardBtn(bool valid)
    {
        getRewardBtnImg.SetGreyMaterail(!valid);
        getRewardBtn.interactable = valid;
        getRewardText.SetGreyMaterail(!valid);
    }

    public void OnInputValueChanged(string s)
    {
        s = s.Trim();
        for (int i = 0; i < s.Length; i++)
        {
            // Characters with codes 19968 to 40869 inclusive are removed.
            if (s[i] >= 19968 && s[i] <= 40869)
            {
                s = s.Remove(i, 1);
                // Stepping back after removal keeps the character that shifted into position i
                // from being skipped.
                i--;
            }
        }
        // The cleaned string is written back to the field before the button state is updated.
        inputField.text = s;
        RefreshGetRewardBtn(!GALTAVIOUtil.IsNullOrEmpty(s));
    }
}
