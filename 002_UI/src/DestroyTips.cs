/*
 * Shows a popping bubble with the stamina an obstacle needs to be cleared, and sends a tap on it
 * to the island module. Pop stores the obstacle ID and fills the bubble, ScaleBack shrinks it and
 * destroys its GameObject, and OnTouchTips reports the tap. Obstacle data is looked up again by
 * the stored ID each time it is read, so Pop must run before the other two.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class DestroyTips : MonoBehaviour
{
    [RenameAttr("图标")]
    public SpriteRenderer icon;
    public SpriteRenderer bg;
    public Sprite[] sprs;
    [RenameAttr("所需体力")]
    public TextMeshPro energyNeed;

    string _id;
    Sequence sequence = null;

    /// <summary>
    /// Fetches the obstacle info on every access, using whatever ID was stored last.
    /// </summary>
    GameClient.ObstacleInfo _info => GameClient.Client.Ins.SubIsland.GetObstacleInfo(_id);

    void Start()
    {

    }

    private void OnEnable()
    {

    }


    void Update()
    {

    }

    public void Pop(string id)
    {
        // The ID is stored first because the _info reads below depend on it.
        _id = id;
        // Stops an earlier pop animation so its completion cannot show the icon too early.
        if (sequence != null)
        {
            sequence.Kill();
        }
        icon.gameObject.SetActive(false);
        energyNeed.text = _info.Data.NeedStamina.ToString();
        energyNeed.gameObject.SetActive(false);
        var staminar = GameClient.Client.Ins.SubPlayer.GetStamina();
        // sprs[1] is used when the player's stamina is below the requirement, and sprs[0]
        // otherwise.
        if (_info.Data.NeedStamina > staminar)
        {
            bg.sprite = sprs[1];
        }
        else
        {
            bg.sprite = sprs[0];
        }
        // The bubble starts at 0.6 scale, grows to 1.1 over 0.1 s and settles at 1 over 0.05 s.
        // The icon and the number appear only when that sequence finishes.
        transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(1.1f, 0.1f));
        sequence.Append(transform.DOScale(1, 0.05f));
        sequence.OnComplete(() =>
            {
                sequence = null;
                icon.gameObject.SetActive(true);
                energyNeed.gameObject.SetActive(true);
            }
        );
    }

    public void ScaleBack()
    {
        if (sequence != null)
        {
            sequence.Kill();
        }
        icon.gameObject.SetActive(false);
        energyNeed.gameObject.SetActive(false);
        transform.DOScale(0, 0.2f).OnComplete(() =>
        {
            sequence = null;
            Destroy(gameObject);
        }
        );
    }

    public void OnTouchTips()
    {
        Debug.Log("点击气泡");
        Debug.LogError("点击气泡->热更");
        GameClient.Client.Ins.SubIsland.ClickDestroyTip(_id, _info.Data.NeedStamina);
    }
}
