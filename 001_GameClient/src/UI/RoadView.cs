/*
 * Loading phases and asset-bundle download states, both numbered from 0 by position.
 */
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Image = UnityEngine.UI.Image;

namespace UI
{
    public enum LoadingState
    {
        InitingHotFix,
        LoadingAB,
        OtherLoading,
        /// <summary>
        /// LoadingHotFix is another name for InitingHotFix, so both are 0.
        /// </summary>
        LoadingHotFix = InitingHotFix,
    }

    public enum ABDownloadState
    {
        Idle,
        Start,
        CheckingRequestList,
        NoDownloadRequest,
        Downloading,
        DownloadNetworkError
    }
}
