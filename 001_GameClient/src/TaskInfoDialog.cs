/*
 * A popup that shows one task's icon, progress, name and rewards, plus an animated hint panel
 * chosen by task type. Show passes the TaskInfo through ModMenu, and OnUIShow reads it from
 * args[0], fills the fields through InitData and plays the open animation. OnClickTip stores the
 * chosen hint in _tip, and TaskTipAni and CloseTouch animate it in and out. _canTouch blocks a
 * second tip until the closing tween chain finishes. Outside the home scene, camera movement
 * through SmoothFollow is switched off while the dialog is open.
 */
using DG.Tweening;
using FX;
using Game;
using GameClient;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class TaskInfoDialog : SingleUiBehaviour<TaskInfoDialog>
{
    public Transform Main;
    public Image Mask;
    public GameObject TouchMask;
    public Text Text_TaskContent;
    public Image TaskGoal;
    public Text TaskAmount;
    public Transform CreatePos;
    public TaskRewardItem rewardItemPre;

    [Header("提示")]
    public RectTransform TaskTip;
    public RectTransform Tip_CreatPiece;
    public RectTransform Tip_ClearFog;
    public RectTransform Tip_OpenChest;
    public RectTransform Tip_HitTree;
    public RectTransform Tip_KillTree;
    public RectTransform Tip_CompleteOrder;
    public RectTransform Tip_Merge;
    public RectTransform Tip_MergeFive;
    public RectTransform Tip_UseWorker;
    public RectTransform Tip_UseMonument;
    public RectTransform Tip_CollectIngredients;
    public RectTransform Tip_CollectCoin;
    public RectTransform Tip_PurchaseMarket;
    public RectTransform Tip_UseCoin;
    public RectTransform Tip_UseDiamond;
    public RectTransform Tip_UseMine;
    /// <summary>
    /// The hint panel chosen by the most recent OnClickTip; CloseTouch animates whatever it holds.
    /// </summary>
    RectTransform _tip;

    [Header("小图鉴")]
    public RectTransform TipContent;
    public TaskTipItem TipItem;

    private TaskInfo taskInfo;
    private TaskType taskType;
    /// <summary>
    /// Cleared by OnClickTip and set again only at the very end of the CloseTouch tween chain.
    /// </summary>
    private bool _canTouch = true;
    private bool IsHomeScene;
    /// <summary>
    /// Set by the first CreateBuildItem call, so the build-item grid is filled at most once per
    /// dialog instance.
    /// </summary>
    private bool _createBuildItem;

    public static void Show(TaskInfo taskInfo)
    {
        ModMenu.Ins.Overlay(new string[] { "UI/MergeForest/TaskInfoDialog" }, taskInfo);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        IsHomeScene = EffectManager.Ins.sceneType == LoadingScene.HomeScene;

        // args[0] must be a TaskInfo, as Show passes. It is read before InitData, which depends on
        // it.
        taskInfo = (TaskInfo)args[0];

        if (!IsHomeScene)
            SmoothFollow.Ins.IsCanMove = false;

        InitData();
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        Debug.Log("任务ID: " + taskInfo.Data.ID);
        AudioManager.Ins.ShowDialogAudioClip();

        // Tasks with IDs 400 to 599 get no tip button. MainTask places tasks in the same range
        // first.
        if (taskInfo.Data.ID >= 400 && taskInfo.Data.ID < 600)
        {
            TaskTip.gameObject.SetActive(false);
        }
        else
        {
            TaskTip.gameObject.SetActive(true);//显示提示
        }
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        // Camera movement comes back only when no guide is running; during a guide it stays off
        // after the dialog closes.
        if (Client.Ins.Guide.IsGuiding == false && !IsHomeScene)
        {
            SmoothFollow.Ins.IsCanMove = true;
        }
    }

    public void InitData()
    {
        TaskGoal.sprite = Utility.Ins.GetTaskInfoSprite(taskInfo.Icon);

        TaskAmount.text = taskInfo.ProgressStr;
        Text_TaskContent.text = Client.Ins.Tasks.GetTaskName(taskInfo.Data.TaskType);

        CreateReward();
    }

    public void CreateReward()
    {
        // The template rewardItemPre is bound and then cloned, so each clone keeps the values set
        // at that moment and the template ends up holding the last reward's data.
        var rewardItems = taskInfo.GetTaskInfo();
        for (int i = 0; i < rewardItems.Count; i++)
        {
            rewardItemPre.BindData(Utility.Ins.GetTaskSpriteByName(rewardItems[i].Data.ID.ToString()), rewardItems[i].Data.ItemType, (int)rewardItems[i].Amount);
            Instantiate(rewardItemPre.gameObject, CreatePos).SetActive(true);
        }
    }

    public void OnClickFind()
    {
        OnClickBack(() =>
        {
            Client.Ins.Tasks.TaskFind(taskInfo);
        });
    }

    public void OnClickTip()
    {
        if (!_canTouch) { return; };
        _canTouch = false;
        TaskTip.GetComponent<Button>().enabled = false;
        TaskTip.DOScale(0, 0.2f);
        taskType = taskInfo.Data.TaskType;
        // Several types put the goal sprite into the first tagged image of the hint, and ClearFog
        // uses the sprite named "3" instead. CreatePiece builds the item grid for the task icon,
        // and Upgrade1 to Upgrade4 build it for the fixed values 1 to 4.
        switch (taskType)
        {
            case TaskType.CreatPiece:
                _tip = Tip_CreatPiece;
                CreateBuildItem(taskInfo.Icon);
                break;
            case TaskType.CollectCoin:
                _tip = Tip_CollectCoin;
                break;
            case TaskType.UseDiamond:
                _tip = Tip_UseDiamond;
                break;
            case TaskType.ClearFog:
                _tip = Tip_ClearFog;
                SetTipContentImage(Tip_ClearFog.GetComponentInChildren<TextTagHook>(), Utility.Ins.GetTaskSpriteByName("3"));
                break;
            case TaskType.OpenChest:
                _tip = Tip_OpenChest;
                SetTipContentImage(Tip_OpenChest.GetComponentInChildren<TextTagHook>(), TaskGoal.sprite);
                break;
            case TaskType.HitTree:
                _tip = Tip_HitTree;
                SetTipContentImage(Tip_HitTree.GetComponentInChildren<TextTagHook>(), TaskGoal.sprite);
                break;
            case TaskType.KillTree:
                _tip = Tip_KillTree;
                SetTipContentImage(Tip_KillTree.GetComponentInChildren<TextTagHook>(), TaskGoal.sprite);
                break;
            case TaskType.UseMine:
                _tip = Tip_UseMine;
                SetTipContentImage(Tip_UseMine.GetComponentInChildren<TextTagHook>(), TaskGoal.sprite);
                break;
            case TaskType.CompleteOrder:
                _tip = Tip_CompleteOrder;
                break;
            case TaskType.MergeFive:
                _tip = Tip_MergeFive;
                break;
            case TaskType.UseWorker:
                _tip = Tip_UseWorker;
                break;
            case TaskType.UseMonument1:
            case TaskType.UseMonument2:
            case TaskType.UseMonument3:
            case TaskType.UseMonument4:
                _tip = Tip_UseMonument;
                SetTipContentImage(Tip_UseMonument.GetComponentInChildren<TextTagHook>(), TaskGoal.sprite);
                break;
            case TaskType.CollectIngredients:
                _tip = Tip_CollectIngredients;
                SetTipContentImage(Tip_CollectIngredients.GetComponentInChildren<TextTagHook>(), TaskGoal.sprite);
                break;
            case TaskType.UseCoin:
                _tip = Tip_UseCoin;
                break;
            case TaskType.PurchaseMarket:
                _tip = Tip_PurchaseMarket;
                break;
            case TaskType.Upgrade1:
                _tip = Tip_CreatPiece;
                CreateBuildItem(1);
                break;
            case TaskType.Upgrade2:
                _tip = Tip_CreatPiece;
                CreateBuildItem(2);
                break;
            case TaskType.Upgrade3:
                _tip = Tip_CreatPiece;
                CreateBuildItem(3);
                break;
            case TaskType.Upgrade4:
                _tip = Tip_CreatPiece;
                CreateBuildItem(4);
                break;
            case TaskType.Merge:
                _tip = Tip_Merge;
                break;
            default:
                break;
        }
        TaskTipAni();
    }

    void TaskTipAni()
    {
        // Grows from 0 to 1.2 in 0.3 s, settles to 1 in 0.1 s, and only then shows TouchMask.
        _tip.localScale = Vector3.zero;
        _tip.gameObject.SetActive(true);
        _tip.DOScale(1.2f, 0.3f).OnComplete(() =>
        {
            _tip.DOScale(1f, 0.1f).OnComplete(() =>
            {
                TouchMask.SetActive(true);
            });
        });
    }

    public void CloseTouch()
    {
        // The reverse chain hides TouchMask, pops the tip to 1.2 and shrinks it to 0. It then
        // bounces the tip button back in and re-enables it along with _canTouch.
        TouchMask.SetActive(false);
        _tip.DOScale(1.2f, 0.1f).OnComplete(() =>
        {
            _tip.DOScale(0, 0.3f).OnComplete(() =>
            {
                TaskTip.DOScale(1.2f, 0.1f).OnComplete(() =>
                {
                    _canTouch = true;
                    TaskTip.GetComponent<Button>().enabled = true;
                    TaskTip.DOScale(1, 0.05f);
                });
            });
        });
    }

    void CreateBuildItem(int parm)
    {
        if (_createBuildItem)
        {
            return;
        }
        // Rows hold five entries and are 132 units tall. For example, 12 entries give 12 / 5 = 2
        // full rows plus a partial one, so the height is 396. 10 entries fill exactly 2 rows, so
        // the height is 264.
        var buildStat = Client.Ins.SpriteMap.GetSpriteMapItemsState(parm);
        _createBuildItem = true;
        if (buildStat.Count % 5 == 0)
        {
            TipContent.sizeDelta = new Vector2(TipContent.sizeDelta.x, (132 * (buildStat.Count / 5)));
        }
        else
        {
            TipContent.sizeDelta = new Vector2(TipContent.sizeDelta.x, (132 * ((buildStat.Count / 5) + 1)));
        }
        var _list = new List<GameObject>();
        var i = 0;
        foreach (var _conf in buildStat)
        {
            i++;
            var buildItem = Instantiate(TipItem.gameObject, TipContent);
            // Arguments are the key and state, whether this is the last entry, whether the key
            // equals parm, and whether it ends a row of five.
            buildItem.GetComponent<TaskTipItem>().BindData(_conf.Key, _conf.Value, i == buildStat.Count, parm == _conf.Key, (i % 5 == 0));
            buildItem.SetActive(true);
            _list.Add(buildItem);
        }
        // Walking back from the end, each entry after the last unlocked one gets SetActiveWenHao.
        // The loop stops at the first unlocked entry it meets.
        for (int k = _list.Count - 1; k >= 0; k--)
        {
            if (_list[k].GetComponent<TaskTipItem>()._mapItemState.IsUnLock)
            {
                break;
            }
            else
            {
                _list[k].GetComponent<TaskTipItem>().SetActiveWenHao();
            }
        }
    }

    public void SetTipContentImage(TextTagHook tagHook, Sprite sprite)
    {
        // Uses only the first tag object, so the hook needs at least one, and it must carry an
        // Image.
        tagHook.tagObjects[0].GetComponent<Image>().sprite = sprite;
    }

    public void OnClickBack()
    {
        // This plain close also dequeues the next queued dialog and plays the close sound; the
        // callback overload below does neither.
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            ModMenu.Ins.Back(true);
            Client.Ins.DialogQueue.TryDequeue();
        });
        AudioManager.Ins.CloseDialogAudioClip();
    }

    public void OnClickBack(System.Action callback)
    {
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            ModMenu.Ins.Back(true);
            // The callback runs after ModMenu.Back, inside the close callback.
            callback?.Invoke();
        });
    }
}
