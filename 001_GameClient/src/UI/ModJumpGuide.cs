using Cysharp.Threading.Tasks;
using DG.Tweening;
using Level;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using XUI;
using Util;
using Logic;
using Logic.Misc.Click;
using Logic.Brivario.GameQuest;
using Logic.Brivario.GameData;

namespace UI
{
    /// <summary>
    /// Has no members of its own; all behaviour comes from UIMod&lt;ModJumpGuide&gt;.
    /// </summary>
    public class ModJumpGuide : UIMod<ModJumpGuide>
    {
    }
}
