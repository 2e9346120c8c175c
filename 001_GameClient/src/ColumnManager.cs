/*
 * Manages on-screen resource counters as a stack of groups. Each Show call pushes a group built
 * from the columns last bound by the ShowX methods, and Remove pops it to return to the group
 * below. A Column wraps a UI object held by EffectManager. Showing gives it an override-sorting
 * Canvas above the menu and task UIs and adds its offset. Recovering drops its sort order to 0 and
 * removes the offset. Columns come from a pool and are reused by type while not Used, so the ShowX
 * binders must run before Show for the same types.
 */
using FX;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

/// <summary>
/// Coin counter that points the column at EffectManager's coin objects and collects every child
/// Button, including inactive ones.
/// </summary>
public class CoinColumn : Column
{
    public override void Bind(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        base.Bind(enable, showAddImg, offset);
        CollectType = CollectType.Coin;
        Obj = EffectManager.Ins.Coin;
        ObjEnd = EffectManager.Ins.CoinEndPos;
        ObjAdd = EffectManager.Ins.Coin_Add;
        Buttons = EffectManager.Ins.Coin.GetComponentsInChildren<Button>(true);
    }
    /// <summary>
    /// Applies the bound button state and '+' visibility after the base canvas and offset step;
    /// Recover turns both back on.
    /// </summary>
    public override void Show(bool isBack = false)
    {
        base.Show(isBack);
        ButtonEnable(Enable);
        ObjAdd.SetActive(ShowAddImg);
    }

    public override void Recover()
    {
        base.Recover();
        ButtonEnable(true);
        ObjAdd.SetActive(true);
    }
}

/// <summary>
/// Columns shown together in order; Contains matches by CollectType, not by instance.
/// </summary>
public class ColumnGroup
{
    public List<Column> Columns = new List<Column>();

    public int Count { get { return Columns.Count; } }

    public Column this[int index] { get { return Columns[index]; } }

    /// <summary>
    /// Looks the column up by reference; for a column not in the list IndexOf gives -1 and the
    /// indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public Column this[Column column] { get { return Columns[Columns.IndexOf(column)]; } }
    public bool Contains(Column column)
    {
        for (int i = 0; i < Columns.Count; i++)
        {
            if (Columns[i].CollectType == column.CollectType)
                return true;
        }
        return false;
    }

    public void Add(Column column)
    {
        Columns.Add(column);
    }

    public void RemoveColumn()
    {
        Columns.Clear();
    }
}

/// <summary>
/// Base counter: Used marks it as taken from the pool, and Showed is set by Show and is not cleared
/// in the shown code.
/// </summary>
public class Column
{
    public bool Used;
    public bool Showed;
    public CollectType CollectType;
    public Vector3 Offset = Vector3.zero;    //设置偏移量  默认为0
    public Transform Obj;
    public Transform ObjEnd;
    public GameObject ObjAdd;
    public Button[] Buttons;
    public bool Enable;
    public bool ShowAddImg;

    public virtual void Bind(bool enable, bool showAddImg,Vector3 offset = new Vector3())
    {
        Used = true;
        Enable = enable;
        ShowAddImg = showAddImg;
        Offset = offset;
    }

    /// <summary>
    /// With isBack true the offset is not added again; Check passes true to reshow a column already
    /// in the top group.
    /// </summary>
    public virtual void Show(bool isBack = false)
    {
        Showed = true;
        AddCanvas(Obj.gameObject);

        //如果是是offset为零   不管isBack为true还是false 都走下面逻辑
        //如果不为零再判断isBack值
        if (isBack == false && Offset != Vector3.zero)
        {
            Obj.transform.localPosition += Offset;
        }
    }

    /// <summary>
    /// Subtracts Offset once, undoing one offset-adding Show: local (0,0) with offset (0,50) goes
    /// to (0,50) and back to (0,0).
    /// </summary>
    public virtual void Recover()
    {
        DestoryCanvas(Obj.gameObject);
        if (Offset != Vector3.zero)
        {
            Obj.transform.localPosition -= Offset;
        }
    }

    /// <summary>
    /// Places the counter 12 above the higher of the two modules' current maximum sort, e.g. 30 and
    /// 45 give 57, so it draws over both.
    /// </summary>
    private int CheckSortingOrder()
    {
        int entriesMaxSortOrder = UIMod<ModMenu>.Ins.CurrentMaxCanvasSort + 12;
        int taskMgrMaxSortOrder = UIMod<ModTask>.Ins.CurrentMaxCanvasSort + 12;
        return Mathf.Max(entriesMaxSortOrder, taskMgrMaxSortOrder);
    }

    #region UI排序
    /// <summary>
    /// The first call adds a Canvas on the "UGUI" layer plus a GraphicRaycaster so the object's
    /// buttons keep getting clicks; later calls reuse both and only refresh the order.
    /// </summary>
    protected void AddCanvas(GameObject gameObject)
    {
        if (gameObject.GetComponent<Canvas>() == null)
        {
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerName = "UGUI";
            gameObject.AddComponent<GraphicRaycaster>();
            canvas.sortingOrder = CheckSortingOrder();
            canvas.enabled = true;
        }
        else
        {
            Canvas except2Canvas = gameObject.GetComponent<Canvas>();
            var graphicRaycaster = gameObject.GetComponent<GraphicRaycaster>();
            graphicRaycaster.enabled = true;
            except2Canvas.overrideSorting = true;
            except2Canvas.sortingOrder = CheckSortingOrder();
        }
    }

    /// <summary>
    /// Keeps the Canvas and raycaster and only resets the sort order to 0. Both components are read
    /// without a null check, so AddCanvas must have run on this object first.
    /// </summary>
    protected void DestoryCanvas(GameObject gameObject)
    {
        Canvas except2Canvas = gameObject.GetComponent<Canvas>();
        var graphicRaycaster = gameObject.GetComponent<GraphicRaycaster>();
        graphicRaycaster.enabled = true;
        except2Canvas.overrideSorting = true;
        except2Canvas.sortingOrder = 0;
    }
    #endregion

    /// <summary>
    /// A null Buttons array, used by counters with nothing clickable, makes this do nothing.
    /// </summary>
    public void ButtonEnable(bool value)
    {
        if (Buttons == null)
            return;
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].enabled = value;
        }
    }
}

public class ColumnManager : Singleton<ColumnManager>
{

    /// <summary>
    /// Last column bound by each ShowX method. A later ShowX for the same type replaces which
    /// column the next Show picks up.
    /// </summary>
    private CoinColumn tmpCoinColumn;
    private DiamondColumn tmpDiamondColumn;
    private PhysicalColumn tmpPhysicalColumn;
    private OrderColumn tmpOrderColumn;
    private ExperienceColumn tmpExperienceColumn;
    private KeyColumn tmpKeyColumn;
    private DecorationColumn tmpDecorationColumn;
    private SubStaminaColumn tmpSubStaminaColumn;



    /// <summary>
    /// The top of the stack is the group currently on screen.
    /// </summary>
    public Stack<ColumnGroup> ColumnStack = new Stack<ColumnGroup>();
    /// <summary>
    /// Every column Pop ever created stays here; a column whose Used flag is false can be handed
    /// out again.
    /// </summary>
    private List<Column> columnPool = new List<Column>();

    #region 栈管理器
    /// <summary>
    /// Builds a group from the most recently bound columns in argument order and pushes it, e.g.
    /// Show(Coin, Diamond) after ShowCoin and ShowDiamond.
    /// </summary>
    public void Show(params CollectType[] collectTypes)
    {
        var columnGroup = new ColumnGroup();
        for (int i = 0; i < collectTypes.Length; i++)
        {
            columnGroup.Add(SwitchType(collectTypes[i]));
        }
        Register(columnGroup);
    }

    public void Register(ColumnGroup newGrop)
    {
        // Peeks before pushing so AddNewGroup can compare the outgoing group with the new one.
        ColumnGroup current = null;
        if (ColumnStack.Count > 0)
            current = ColumnStack.Peek();
        ColumnStack.Push(newGrop);

        AddNewGroup(current, newGrop);
    }

    /// <summary>
    /// Pops the top group and returns to the one beneath; on an empty stack it only logs an error.
    /// </summary>
    public void Remove()
    {
        if (ColumnStack.Count == 0)
        {
            Debug.LogError("常驻栏栈为空,请检查");
            return;
        }
        var cur = ColumnStack.Pop();
        ColumnGroup last = null;
        if (ColumnStack.Count > 0)
            last = ColumnStack.Peek();

        BackToLastGroup(last, cur);
    }
    #endregion

    /// <summary>
    /// Reshows the first column of this type in the top group without re-adding its offset and
    /// reports whether one was found; an empty stack gives false.
    /// </summary>
    public bool Check(CollectType type)
    {
        if (ColumnStack.Count <= 0)
            return false;
        
        var columnGroup = ColumnStack.Peek();
        for (int i = 0; i < columnGroup.Count; i++)
        {
            if (columnGroup[i].CollectType == type)
            {
                columnGroup[i].Show(true);
                return true;
            }
        }
            
        return false;
    }

    #region 池子管理器
    /// <summary>
    /// Reuses the first pooled column of this type that is not Used, or else creates and caches a
    /// new one; types without a case give null. Pop does not set Used; Bind does.
    /// </summary>
    public Column Pop(CollectType type)
    {
        for (int i = 0; i < columnPool.Count; i++)
        {
            if (columnPool[i].CollectType == type && !columnPool[i].Used)
            {
                return columnPool[i];
            }
        }

        switch (type)
        {
            case CollectType.Coin:
                var coin = new CoinColumn();
                Cache(coin);
                return coin;
            case CollectType.Diamond:
                var diamond = new DiamondColumn();
                Cache(diamond);
                return diamond;
            case CollectType.Key:
                var key = new KeyColumn();
                Cache(key);
                return key;
            case CollectType.Energy:
                var physical = new PhysicalColumn();
                Cache(physical);
                return physical;
            case CollectType.Experience:
                var experience = new ExperienceColumn();
                Cache(experience);
                return experience;
            case CollectType.Order:
                var order = new OrderColumn();
                Cache(order);
                return order;
            case CollectType.Decoration:
                var decoration = new DecorationColumn();
                Cache(decoration);
                return decoration;
            case CollectType.SubStamina:
                var substamina = new SubStaminaColumn();
                Cache(substamina);
                return substamina;
            default:
                return null;
        }

    }

    /// <summary>
    /// Contains compares by reference, so the same instance is never listed twice.
    /// </summary>
    public void Cache(Column column)
    {
        if (!columnPool.Contains(column))
            columnPool.Add(column);
    }
    #endregion

    #region 栈列表操作
    /// <summary>
    /// Counters that the previous group does not share are recovered. Every counter in the removed
    /// group is released to the pool. Shared counters have their offset taken off, and the previous
    /// group is then shown so its offsets apply again. For example, {Coin, Diamond} over {Coin} recovers Diamond and reshows
    /// Coin.
    /// </summary>
    public void BackToLastGroup(ColumnGroup lastGroup, ColumnGroup current)
    {
        for (int i = 0; i < current.Count; i++)
        {
            // Shared columns skip Recover so their canvas stays raised; only their offset is taken
            // off, because Show on the previous group adds it back.
            if (lastGroup == null || !lastGroup.Contains(current[i]))
                current[i].Recover();
            else if (current[i].Offset != Vector3.zero)
                current[i].Obj.transform.localPosition -= current[i].Offset;
            current[i].Used = false;
        }
            

        if (lastGroup != null)
        {
            for (int i = 0; i < lastGroup.Count; i++)
            {
                lastGroup[i].Show();
            }
        }
    }
    
    /// <summary>
    /// Outgoing columns whose type the new group lacks are recovered. Shared ones keep their canvas
    /// and only lose their offset, which the new group's Show adds again, so no object carries it
    /// twice. Example: {Coin} then {Coin, Diamond}, with Coin offset (0,50): Coin drops back to
    /// base, then Show restores the +50 and gives Diamond its canvas.
    /// </summary>
    public void AddNewGroup(ColumnGroup current, ColumnGroup newGroup)
    {
        if (current != null)
        {
            for (int i = 0; i < current.Count; i++)
            {
                if (!newGroup.Contains(current[i]))
                    current[i].Recover();
                else if (current[i].Offset != Vector3.zero)
                    current[i].Obj.transform.localPosition -= current[i].Offset;
            }
        }

        for (int i = 0; i < newGroup.Count; i++)
        {
            newGroup[i].Show();
        }
    }
    #endregion

    /// <summary>
    /// Only Coin, Diamond, Energy and SubStamina map to a bound column; every other type, including
    /// Key, Experience, Decoration and Order, returns null.
    /// </summary>
    public Column SwitchType(CollectType collectType)
    {
        switch (collectType)
        {
            case CollectType.Coin:
                return tmpCoinColumn;
            case CollectType.Diamond:
                return tmpDiamondColumn;
            case CollectType.Energy:
                return tmpPhysicalColumn;
            case CollectType.SubStamina:
                return tmpSubStaminaColumn;

            case CollectType.Key:
            case CollectType.Experience:
            case CollectType.Decoration:
            case CollectType.Wood:
            case CollectType.Stone:
            case CollectType.ExpHome:
            case CollectType.ExchangePoint:
            default:
                return null;
        }
    }


    /// <summary>
    /// 绑定object
    /// isEnable表示图标是否可以点击跳转
    /// showAddImg表示是否开启图片中的"+"号按钮
    /// 偏移量   默认传入0
    /// </summary>
    /// <param name="enable"></param>
    /// <param name="showAddImg"></param>
    public void ShowCoin(bool enable, bool showAddImg,Vector3 offset =new Vector3())
    {

        // The cast holds because Pop creates a CoinColumn for this type; here the column is only
        // bound and remembered, and a later Show call puts it on screen.
        var coin = (CoinColumn)Pop(CollectType.Coin);
        coin.Bind(enable, showAddImg, offset);
        tmpCoinColumn = coin;
    }



    public void ShowDiamond(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        var diamond = (DiamondColumn)Pop(CollectType.Diamond);
        diamond.Bind(enable, showAddImg,offset);
        tmpDiamondColumn = diamond;
    }

    public void ShowPhysical(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        var physical = (PhysicalColumn)Pop(CollectType.Energy);
        physical.Bind(enable, showAddImg, offset);
        tmpPhysicalColumn = physical;
    }

    public void ShowOrder(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
     
        // Order, Experience, Key and Decoration columns are bound and remembered the same way, but
        // SwitchType does not hand them to Show.
        var order = (OrderColumn)Pop(CollectType.Order);
        order.Bind(enable, showAddImg, offset);
        tmpOrderColumn = order;
    }

    public void ShowExperience(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        var experience = (ExperienceColumn)Pop(CollectType.Experience);
        experience.Bind(enable, showAddImg, offset);
        tmpExperienceColumn = experience;
    }

    public void ShowKey(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        var key = (KeyColumn)Pop(CollectType.Key);
        key.Bind(enable, showAddImg, offset);
        tmpKeyColumn = key;
    }

    public void ShowDecoration(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        var decoration = (DecorationColumn)Pop(CollectType.Decoration);
        decoration.Bind(enable, showAddImg, offset);
        tmpDecorationColumn = decoration;
    }

    public void ShowSubstamina(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        var _substamina = (SubStaminaColumn)Pop(CollectType.SubStamina);
        _substamina.Bind(enable, showAddImg, offset);
        tmpSubStaminaColumn = _substamina;
    }
}
