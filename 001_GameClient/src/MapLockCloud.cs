/*
 * Covers locked map areas with cloud objects and animates them. An area's GridArea value indexes
 * cloudAreas directly, and values from 990 upward index cloudVipAreas and cloudVipAreasFX at value
 * minus 990. Fresh sets each cloud from MergeForest's unlocked-area lists. Events registered while
 * enabled drive the fog clearing, fog recovery and VIP effect animations. Taps wobble a cloud and
 * either raise a map-click event or show a coming-soon tip, and _isAnim blocks a new tap until the
 * first child's wobble ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UI;
using Game;
using GameClient;

public class MapLockCloud : MonoBehaviour
{
    public GameObject[] cloudAreas;

    public GameObject[] cloudVipAreas;
    
    public GameObject[] cloudVipAreasFX;


    public GameObject cloudNull;

    private bool _isAnim;

    /// <summary>
    /// These properties read MergeForest's lists on each access, so Fresh always sees the current
    /// unlock state.
    /// </summary>
    private List<GridArea> _allUnlockArea { get { return Client.Ins.MergeForest.allUnlockArea; } }
    private List<GridArea> _allUnlockFogArea { get { return Client.Ins.MergeForest.allUnlockFogArea; } }

    private void OnEnable()
    {
        // The handlers are registered on enable and removed on disable, and Fresh then brings the
        // clouds in line with any unlocks made while disabled.
        MergeForestGameModule.EventOnRefreshFogArea?.Register(FreshFogArea);
        MergeForestGameModule.EventOnRecoverFogArea?.Register(RecoverFogArea);
        MergeForestGameModule.VipAreaRemoveFXEvent?.Register(VipAreaRemoveFXEvent);
        Fresh();
    }

    private void OnDisable()
    {
        MergeForestGameModule.EventOnRefreshFogArea?.Remove(FreshFogArea);
        MergeForestGameModule.EventOnRecoverFogArea?.Remove(RecoverFogArea);
        MergeForestGameModule.VipAreaRemoveFXEvent?.Remove(VipAreaRemoveFXEvent);
    }

    public void Fresh()
    {
        // Every cloud is first shown and then hidden if its index equals an unlocked area value.
        // If area 3 is unlocked, cloudAreas[3] is hidden.
        for (int k = 0; k < cloudAreas.Length; k++)
        {
            cloudAreas[k].SetActive(true);
            for (int i = 0; i < _allUnlockArea.Count; i++)
            {
                if (k == (int)_allUnlockArea[i])
                {
                    cloudAreas[k].SetActive(false);
                    break;
                }
            }
        }

        for (int k = 0; k < cloudVipAreas.Length; k++)
        {
            cloudVipAreas[k].SetActive(true);
            for (int i = 0; i < _allUnlockArea.Count; i++)
            {
                // VIP clouds subtract 990 from the area value, so unlocked area 992 hides
                // cloudVipAreas[2].
                if (k == (int)_allUnlockArea[i] - 990)
                {
                    cloudVipAreas[k].SetActive(false);
                    // The first effect child turns on for an unlocked VIP area not in the fog
                    // list. Fresh never turns it off; VipAreaRemoveFXEvent does that.
                    if (!_allUnlockFogArea.Contains((GridArea)(990 + k)))
                    {
                        cloudVipAreasFX[k].transform.GetChild(0).gameObject.SetActive(true);
                    }
                }
            }
        }

        // Clears the click mask that FreshFogArea turns on, so input stays masked until a Fresh
        // runs.
        if (MainDialog.Ins)
        {
            MainDialog.Ins.SetClickMaskState(false);
        }
    }


    public void FreshFogArea(ClientEvent clientEvent, object[] args)
    {
        if (MainDialog.Ins)
        {
            MainDialog.Ins.SetClickMaskState(true);
        }

        // args[0] must hold the area as a boxed int. An area that is already unlocked just gets a
        // Fresh, with no animation.
        int area = (int)args[0];

        if (Client.Ins.MergeForest.allUnlockArea.Contains((GridArea)area))
        {
            Fresh();
            return;
        }

        Transform see = null;
        if (area < 990)
        {
            see = cloudAreas[area].transform;
        }
        else
        {
            see = cloudVipAreas[area - 990].transform;
        }

        for (int i = 0; i < see.childCount; i++)
        {
            Sequence sequence = DOTween.Sequence();
            Transform cloudSmall = see.GetChild(i);

            sequence.Append(cloudSmall.GetComponent<SpriteRenderer>()?.DOFade(0, 0.5f + i * 0.1f));
            // Each child fades out and rises 3 units over 0.5 + 0.1 × its index seconds, so child
            // 2 takes 0.7 s. Every child's sequence calls Fresh when it ends, so Fresh runs once
            // per child.
            sequence.Insert(0, cloudSmall.DOMoveY(cloudSmall.position.y + 3, 0.5f + i * 0.1f)).OnComplete(() =>
            {
                _isAnim = false;
                Fresh();

                // Once area 990 is unlocked and guide 27 has not ended, the dialog queue gets a
                // guide-26 check.
                if (Client.Ins.MergeForest.allUnlockArea.Contains(GridArea.Area990) &&
                    Client.Ins.Guide.Guide27.isEnd == false)
                {
                    Client.Ins.DialogQueue.Enqueue(() => { Client.Ins.Guide.JudgeIsGuiding(26); },
                        DialogType.Guide, "Vip岛屿990解锁对话引导", false);
                }
            });
        }
    }

    public void VipAreaRemoveFXEvent(ClientEvent clientEvent, object[] args)
    {
        // The area value minus 990 selects the effect object, so area 991 uses cloudVipAreasFX[1].
        // The first child is the idle effect, and the second plays a particle burst that is hidden
        // again after a 0.6 delay.
        int area = (int)args[0];
        cloudVipAreasFX[area - 990].transform.GetChild(0).gameObject.SetActive(false);
        
        cloudVipAreasFX[area - 990].transform.GetChild(1).gameObject.SetActive(true);
        cloudVipAreasFX[area - 990].transform.GetChild(1).gameObject.GetComponent<ParticleSystem>().Play();
        Singleton<Utility>.Ins.Delay(() =>
        {
            cloudVipAreasFX[area - 990].transform.GetChild(1).gameObject.SetActive(false);
        }, 0.6f);
        
        

    }


    /// <summary>
    /// Recovering fog just runs Fresh again from the current unlock lists.
    /// </summary>
    public void RecoverFogArea(ClientEvent clientEvent, object[] args)
    {
        Fresh();
    }

    public void OnTapArea(string area)
    {
        // Taps are ignored over UI, during a guide, or while a wobble is still playing.
        if (Singleton<InputManager>.Ins.IsTouchOnUI) return;


        if (Client.Ins.Guide.IsGuiding)
        {
            return;
        }

        if (!_isAnim)
        {
            _isAnim = true;

            Transform see = null;

            // The area string must parse as an int. A regular area is tappable only if
            // mapIndex[index - 1] is active; otherwise the animation lock is released and nothing
            // happens.
            int index = int.Parse(area);

            if (index < 990)
            {
                if (!Singleton<MapTopTipManager>.Ins.mapIndex[index - 1]
                    .activeSelf)
                {
                    _isAnim = false;
                    return;
                }
            }

            if (index < 990)
            {
                see = cloudAreas[index].transform;
            }
            else
            {
                see = cloudVipAreas[index - 990].transform;
            }

            for (int i = 0; i < see.childCount; i++)
            {
                Sequence sequence = DOTween.Sequence();

                Transform cloudSmall = see.GetChild(i);

                // Each child's X scale goes to 0.9× over 0.2 s, to 1.1× over 0.15 s, then back
                // over 0.1 s, 0.45 s in all. The targets come from the scale at tap time.
                sequence.Append(cloudSmall.DOScaleX(cloudSmall.localScale.x * 0.9f, 0.2f));
                sequence.Append(cloudSmall.DOScaleX(cloudSmall.localScale.x * 1.1f, 0.15f));
                sequence.Append(cloudSmall.DOScaleX(cloudSmall.localScale.x, 0.1f));

                if (i == 0)
                {
                    // Every child's wobble is the same length, so the first child's completion
                    // clearing the lock ends it along with the rest.
                    sequence.OnComplete(() => { _isAnim = false; });
                }
            }

            Singleton<AudioManager>.Ins.SfxPlayer.Play(AudioManager.Ins.Duang);

            // VIP areas stop after the wobble and sound and raise no click event.
            if (index >= 990)
            {
                return;
            }

            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 &&
                Client.Ins.Guide.NowGuidingSmallStep(0) < 20)
            {
                return;
            }

            // The parsed area is passed to the map-lock click event with two true flags.
            MapLockCondModule.ClickAreaMapEvent?.Trigger(
                (GridArea) int.Parse(area), true, true);
        }
    }

    /// <summary>
    /// Tapping the empty-area cloud plays the same wobble and sound, then shows a localized
    /// coming-soon tip.
    /// </summary>
    public void OnTapAreaNull()
    {
        if (Singleton<InputManager>.Ins.IsTouchOnUI) return;


        if (Client.Ins.Guide.IsGuiding)
            return;
        if (!_isAnim)
        {
            _isAnim = true;

            Transform see = cloudNull.transform;

            for (int i = 0; i < see.childCount; i++)
            {
                Sequence sequence = DOTween.Sequence();

                Transform cloudSmall = see.GetChild(i);

                sequence.Append(cloudSmall.DOScaleX(cloudSmall.localScale.x * 0.9f, 0.2f));
                sequence.Append(cloudSmall.DOScaleX(cloudSmall.localScale.x * 1.1f, 0.15f));
                sequence.Append(cloudSmall.DOScaleX(cloudSmall.localScale.x, 0.1f));

                if (i == 0)
                {
                    sequence.OnComplete(() => { _isAnim = false; });
                }
            }

            Singleton<AudioManager>.Ins.SfxPlayer.Play(AudioManager.Ins.Duang);


            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 &&
                Client.Ins.Guide.NowGuidingSmallStep(0) < 20)
            {
                return;
            }


            CommonTip.Show(LocalizedUtil.T("SubMap_Comingsoon"));
        }
    }
}
