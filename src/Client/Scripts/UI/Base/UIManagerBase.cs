/*
 * Tracks registered UI windows and decides which to show, hide and stack. Show requests first go
 * into a pending list through ShowUIByID. ShowUIImmediately applies the layer rules, records the
 * window in the shown map and pushes Normal windows onto a history stack. HistoryReturn walks that
 * stack back through each window's previous id. Hiding never closes a window directly: it trims
 * history, drops any pending request and enqueues the window in a close queue, and the window
 * removes its own id from the shown map once it is fully hidden. Sort order and z depth come from
 * the window's layer type.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using PelbeRio;

public class UIManagerBase : BSingleton<UIManager>
{

    //===================================================================
    // 静态常量
    //===================================================================
    private const int UISortOrderBg = 0;
    private const int UISortOrderBase = 50;
    private const int UISortOrderNormal = 100;
    private const int UISortOrderPop = 200;
    private const int UISortOrderTip = 300;
    private const int UISortOrderTop = 400;
    private const int UISortOrderClick = 500;


    //===================================================================
    // 实例变量
    //===================================================================
    protected Queue<UIWindow> _closeWins = new Queue<UIWindow>();
    /// <summary>
    /// Pending show requests; ShowUIByID keeps at most one entry per id, ordered by the latest
    /// request.
    /// </summary>
    protected List<UIReadyWin> _readyWins = new List<UIReadyWin>();
    protected Dictionary<UIId, UIRes> _uiResMaps = new Dictionary<UIId, UIRes>();


    // 当前在显示的ui列表
    protected Dictionary<UIId, UIWindow> _shownUIs = new Dictionary<UIId, UIWindow>();
    // 记录全屏面板的打开关闭
    protected UIWindow _currentNormalUi;
    // 记录全屏面板的出栈入栈
    protected Stack<UIWindow> _uihistory = new Stack<UIWindow>();

    //===================================================================
    // 实例方法
    //===================================================================

    protected void ShowUIByID(UIId id, object data, UICallBack callback)
    {
        //已经添加过等待了则更新参数，否则添加新的
        for (var i = 0; i < _readyWins.Count; ++i)
        {
            // A repeat request moves the entry to the end with its data and callback replaced;
            // e.g. pending A,B plus a new request for A gives B,A.
            if (_readyWins[i].uiId != id)
                continue;
            var win = _readyWins[i];
            _readyWins.RemoveAt(i);
            win.openParam = data;
            win.callback = callback;

            _readyWins.Add(win);
            return;
        }

        _readyWins.Add(new UIReadyWin(id, data, callback));
    }

    /// <summary>
    /// Returns without effect when the id is unregistered, is already in the shown map, or the
    /// window reports isShowing. A Base window hides shown Base, Normal and Pop windows and resets
    /// history. A Normal window hides Normal and Pop windows only when a Normal one is current.
    /// </summary>
    protected void ShowUIImmediately(UIId id, object data, UICallBack callback)
    {
        //检查是否是已经注册的UI
        var ui = GetUI(id);
        if (ui == null)
            return;

        if (_shownUIs.ContainsKey(id))
            return;
        if (ui.isShowing)
        {
            return;
        }

        //是Main界面
        if (UIType.Base == ui._uiType)
        {
            //首先关闭所有的Normal类型的界面并清空历史记录栈
            HideAllUIByType(1 | 2 | 4);
            _currentNormalUi = null;
            _uihistory.Clear();
        }
        //不是Main界面是Normal类型的界面
        else if (UIType.Normal == ui._uiType && _currentNormalUi != null)
        {
            //首先关闭所有的Normal类型的界面并清空历史记录栈
            HideAllUIByType(2 | 4);
        }

        //记录此界面并刷新历史记录栈
        _shownUIs[id] = ui;
        // Must run before ShowUI, because it takes _currentNormalUi as this window's previous
        // screen and then makes this window current.
        RefreshUIHistory(ui);

        ui.ShowUI(data, callback);
    }

    /// <summary>
    /// 实际关闭界面，将显示队列中的界面关闭，如果它是Normal类型则从历史记录栈中删除，并刷新当前Normal界面
    /// </summary>
    /// <param name="id">Id.</param>
    protected void HideUIByID(UIId id)
    {
        UIWindow ui = GetShownUI(id);
        if (ui == null)
            return;

        //需要将历史记录栈中此类型的界面全部pop出去
        if (UIType.Normal == ui._uiType)
        {
            _currentNormalUi = null;
            if (_uihistory.Contains(ui))
            {
                // Pops everything above this window and then the window itself; e.g. with history
                // A,B,C and C on top, hiding B leaves only A.
                while (_uihistory.Count > 0 && _uihistory.Peek()._uiId != ui._uiId)
                    _uihistory.Pop();
                if (_uihistory.Count > 0 && _uihistory.Peek()._uiId == ui._uiId)
                {
                    _uihistory.Pop();
                }
            }
         }

        //关闭界面也要在待显示队列查看是否还没显示，如果没显示则不允许再显示
        RemoveFromReadyWin(id);

        if (!_closeWins.Contains(ui))
            _closeWins.Enqueue(ui);
    }

    /// <summary>
    /// 移除某个UI界面的id，需要在UI界面完全关闭后，由界面自己调用此接口
    /// </summary>
    public void RemoveUIId(UIId id)
    {
        // UIWindow.OnHide calls this through the UIManager singleton once hiding finishes, so
        // until then a hidden window still counts as shown.
        if (_shownUIs.ContainsKey(id))
            _shownUIs.Remove(id);
    }

    /// <summary>
    /// 关闭某个类型的显示界面
    /// </summary>
    public void HideAllUIByType(UIType type, bool clearHis = false)
    {
        if (_shownUIs.Count <= 0)
            return;
        if (UIType.Normal == type && clearHis)
        {
            _currentNormalUi = null;
            _uihistory.Clear();
        }

        // Windows are only queued here and stay in the shown map, so the dictionary is not changed
        // while it is iterated.
        foreach (var kv in _shownUIs)
        {
            if (kv.Value._uiType == type)
            {
                RemoveFromReadyWin(kv.Value._uiId);
                _closeWins.Enqueue(kv.Value);
            }
        }
    }

    /// <summary>
    /// Bit flags are 1 for Base, 2 for Normal and 4 for Pop; e.g. 6 hides Normal and Pop windows.
    /// This overload never clears history.
    /// </summary>
    public void HideAllUIByType(int typeFlag)
    {
        if ((typeFlag & 0x01) != 0)
            HideAllUIByType(UIType.Base);
        if ((typeFlag & 0x02) != 0)
            HideAllUIByType(UIType.Normal);
        if ((typeFlag & 0x04) != 0)
            HideAllUIByType(UIType.Pop);
    }

    /// <summary>
    /// 关闭当前打开的所有界面
    /// </summary>
    public void HideAllUI()
    {
        if (_shownUIs.Count <= 0)
            return;
        _currentNormalUi = null;
        _uihistory.Clear();
        _readyWins.Clear();
        foreach (var kv in _shownUIs)
        {
            _closeWins.Enqueue(kv.Value);
        }
    }

    /// <summary>
    /// 等待显示的界面列表中查找到此界面则删除，需要在index0开始查找删除，防止循环时在删除过程中数组有变动
    /// </summary>
    /// <param name="id">ui的枚举.</param>
    protected void RemoveFromReadyWin(UIId id)
    {
        for (var i = 0; i < _readyWins.Count; ++i)
        {
            if (_readyWins[i].uiId != id)
                continue;
            _readyWins.RemoveAt(i);
            break;
        }
    }

    /// <summary>
    /// 刷新界面的历史记录栈
    /// </summary>
    protected virtual void RefreshUIHistory(UIWindow ui)
    {
        //只有Normal界面才需要记录
        if (ui._uiType != UIType.Normal)
            return;

        //需要将历史记录栈中此类型的界面全部pop出去
        if (_uihistory.Contains(ui))
        {
            // A window already in history returns to the top by popping what lies above it,
            // without gaining a second entry; e.g. with A,B,C and C on top, showing A leaves just
            // A.
            while (_uihistory.Count > 0 && _uihistory.Peek()._uiId != ui._uiId)
                _uihistory.Pop();
        }
        // Only a new top is pushed, and it records the current Normal window's id as its previous
        // id, or None. A window brought back keeps the previous id from its first push.
        if (_uihistory.Count <= 0 || _uihistory.Peek()._uiId != ui._uiId)
        {
            if (_currentNormalUi != null)
                ui._preUiId = _currentNormalUi._uiId;
            else
                ui._preUiId = UIId.None;

            _uihistory.Push(ui);
        }
        _currentNormalUi = ui;
    }

    /// <summary>
    /// 返回到下一层Normal类型的界面
    /// </summary>
    protected void HistoryReturn()
    {
        //出栈计算
        if (_currentNormalUi == null || !_uihistory.Contains(_currentNormalUi))
        {
            _uihistory.Clear();
            return;
        }

        // Read before hiding, because HideUIByID clears _currentNormalUi for a Normal window.
        UIId nextId = _currentNormalUi._preUiId;
        HideUIByID(_currentNormalUi._uiId);
        if (nextId != UIId.None)
        {
            // The previous screen is requested through the pending list like any other show.
            ShowUIByID(nextId, null, null);
        }
        else
        {
            UIUtil.PlayMainShowAction();
        }
    }

    /// <summary>
    /// 获取已经打开的UI
    /// </summary>
    public UIWindow GetShownUI(UIId id)
    {
        UIWindow ui;
        _shownUIs.TryGetValue(id, out ui);
        return ui;
    }

    /// <summary>
    /// 根据优先级获取顶层
    /// </summary>
    /// <returns>The top shown user interface.</returns>
    public UIWindow GetTopShownUI()
    {
        // Score is sortingOrder plus the child index under GRoot; e.g. a Normal window at 100 with
        // index 3 scores 103, while a Pop at 200 with index 1 scores 201 and wins. Returns null
        // when nothing is shown.
        int maxOrder = -1, tmpOrder;
        UIWindow topUI = null;
        foreach (var ui in _shownUIs)
        {
            tmpOrder = ui.Value.sortingOrder + GRoot.inst.GetChildIndex(ui.Value);
            if (tmpOrder > maxOrder)
            {
                maxOrder = tmpOrder;
                topUI = ui.Value;
            }
        }
        return topUI;
    }

    /// <summary>
    /// 根据id获取预制体关联的UIwindow实例
    /// </summary>
    protected UIWindow GetUI(UIId id)
    {
        UIRes uires = null;
        if (!_uiResMaps.TryGetValue(id, out uires))
        {
            BLog.LogError("cant find ui {0}", id);
            return null;
        }

        return uires.UIWindow;
    }

    /// <summary>
    /// 是否任何界面打开
    /// </summary>
    public int GetShownUICount()
    {
        return _shownUIs.Count;
    }

    /// <summary>
    /// 通过通用界面返回
    /// </summary>
    public void UIBack()
    {
        HistoryReturn();
    }

    /// <summary>
    /// 关闭某个界面
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void HideUI(UIId id)
    {
        HideUIByID(id);
    }

    /// <summary>
    /// 检查界面是否打开
    /// </summary>
    /// <returns><c>true</c>, if UI open was checked, <c>false</c> otherwise.</returns>
    /// <param name="id">Identifier.</param>
    public bool CheckUIOpen(UIId id)
    {
        return _shownUIs.ContainsKey(id);
    }

    string GetPackagePath(UIId id)
    {
        UIRes uires = null;
        if (!_uiResMaps.TryGetValue(id, out uires))
        {
            BLog.LogError("cant find ui {0}", id);
            return string.Empty;
        }
        return uires.packagePath;
    }

    string GetPackageName(UIId id)
    {
        UIRes uires = null;
        if (!_uiResMaps.TryGetValue(id, out uires))
        {
            BLog.LogError("cant find ui {0}", id);
            return string.Empty;
        }
        return uires.packageName;
    }

    public static int GetSortOrderByType(UIType type)
    {
        if (UIType.Base == type)
            return UISortOrderBase;
        if (UIType.Normal == type)
            return UISortOrderNormal;
        if (UIType.Pop == type)
            return UISortOrderPop;
        if (UIType.Tip == type)
            return UISortOrderTip;
        if (UIType.Bg == type)
            return UISortOrderBg;

        // Any type not matched above falls into the top band, 400.
        return UISortOrderTop;
    }

    //获取层级Z轴
    public float GetZOrderByType(UIType type)
    {
        if (UIType.Base == type)
            return 0.0f;
        if (UIType.Normal == type)
            return -200.0f;
        // Each Pop sits 200 units in front of the frontmost shown Pop and never behind -600; e.g.
        // with no Pop shown, min(-400, 0) - 200 = -600, and with one Pop at -600 the result is
        // -800.
        if (UIType.Pop == type)
            return Mathf.Min(-400.0f, GetZOfTopShownUI(type)) - 200.0f;
        if (UIType.Tip == type)
            return -2000.0f;

        return -2100.0f; //其他都在top层
    }

    private float GetZOfTopShownUI(UIType type)
    {
        float value = 0.0f;
        foreach (var ui in _shownUIs)
        {
            if (ui.Value._uiType == type)
            {
                value = Mathf.Min(value, ui.Value.z);
            }
        }
        return value;
    }

    //===================================================================
    // 辅助方法
    //===================================================================
    protected void RegisterUI(UIId id, UIType type, string packageName, string uiName, UIWindow win)
    {
        // The first registration for an id wins; later calls change neither the table nor the
        // window, whose fields OnInit reads to build its content.
        if (_uiResMaps.ContainsKey(id))
            return;
        _uiResMaps[id] = new UIRes(id, type, packageName, uiName, win);
        win._uiId = id;
        win._uiType = type;
        win._packageName = packageName;
        win._uiName = uiName;
        win._preUiId = UIId.None;
    }

}
