/*
 * An empty UI module type; its behaviour comes from UIMod<ModJumpGuide>.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Util;

namespace UI
{
    public class ModJumpGuide : UIMod<ModJumpGuide>
    {
    }
}
