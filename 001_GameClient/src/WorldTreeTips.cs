/*
 * Shows the world tree tip. At max level it shows only the growth points and a full bar. Below max
 * it shows current and next level labels, points over the level's score, and a matching bar.
 * RefreshInfo subscribes to the hide-tips event and Despawn unsubscribes.
 */
using GameClient;
using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;

public class WorldTreeTips : SingletonTips
{
    /// <summary>
    /// Seen in editor.
    /// </summary>
    public TextMeshPro Text_CurLevel;
    /// <summary>
    /// Seen in editor.
    /// </summary>
    public TextMeshPro Text_NextLevel;
    /// <summary>
    /// Seen in editor.
    /// </summary>
    public TextMeshPro Text_Progress;

    public SpriteRenderer ProgressBar;

    public Transform MaxLevelMgr;

    public Transform LevelMgr;

    public void RefreshInfo(int level, int maxLevel)
    {
        Show();
        MergeForestGameModule.EventHideTips?.Register(EventHideTip);
        RenewViewInfo(level, maxLevel);
    }

    private void RenewViewInfo(int level, int maxLevel)
    {
        // At max level the level labels are hidden and the raw point count is shown with no
        // target.
        if (level == maxLevel)
        {
            Text_Progress.text = Client.Ins.WorldTree.CurGrowPoint.ToString();
            MaxLevelMgr.gameObject.SetActive(true);
            LevelMgr.gameObject.SetActive(false);
        }
        else
        {
            MaxLevelMgr.gameObject.SetActive(false);
            LevelMgr.gameObject.SetActive(true);
            Text_CurLevel.text = "LV" + level;
            Text_NextLevel.text = "LV" + (level + 1);
            Text_Progress.text = $"{Client.Ins.WorldTree.CurGrowPoint}/{Client.Ins.WorldTree.GetCurrentLevelScore(level)}";
        }

        SetProgress(level, maxLevel);
    }

    /// <summary>
    /// Example: 30 points against a score of 120 sets _Progress to 0.25; at max level the value is
    /// forced to 1 whatever the ratio.
    /// </summary>
    private void SetProgress(int level, int maxLevel)
    {
        float value = (float)(Client.Ins.WorldTree.CurGrowPoint) / Client.Ins.WorldTree.GetCurrentLevelScore(level);
        if (level==maxLevel)
        {
            value = 1;
        }
        // A per-renderer property block feeds _Progress to the shader without changing the shared
        // material.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        ProgressBar.GetPropertyBlock(block);
        block.SetFloat("_Progress", value);
        ProgressBar.SetPropertyBlock(block);
    }


    public void ClickOnDepict()
    {
        TheTreeDescribeDialog.Show(0);
    }

    private void EventHideTip(ClientEvent eventId, params object[] arguments)
    {
        Despawn();
    }

    public override void Despawn()
    {
        base.Despawn();
        MergeForestGameModule.EventHideTips?.Remove(EventHideTip);
        
    }
}
