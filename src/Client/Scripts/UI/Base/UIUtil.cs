/*
 * Static shortcuts that pass show, hide, lookup and tip requests to the UIManager singleton, so
 * callers never reach the manager directly. ShowUIByHideMain adds two gates: BattleMgr must report
 * being outside, and MainUI.actionOver must be set. When the main window is shown, the target
 * window opens only after the main window's hide action finishes. PlayMainShowAction is the
 * matching step that plays the main window's show action again.
 */
using UnityEngine;
using PelbeRio;


public class UIUtil
{
    public static void ShowUI(UIId id, object data = null, UICallBack callback = null)
    {
        BSingleton<UIManager>.I.ShowUI(id, data, callback);
    }

    public static UIWindow GetShownUI(UIId id)
    {
        return BSingleton<UIManager>.I.GetShownUI(id);
    }

    public static bool CheckUIOpen(UIId id)
    {
        return BSingleton<UIManager>.I.CheckUIOpen(id);
    }

    public static void ShowTip(string tip, int index = 0)
    {
        BSingleton<UIManager>.I.ShowTip(tip, index);
    }


    public static void ShowPop(string content)
    {
        BSingleton<UIManager>.I.ShowPop(content, null);
    }

    public static void ShowNetLoading()
    {
        // Net loading opens through the normal show path with no data or callback, and
        // HideNetLoading removes it.
        ShowUI(UIId.NetLoading, null, null);
    }

    public static void HideNetLoading()
    {
        BSingleton<UIManager>.I.HideUI(UIId.NetLoading);
    }

    /// <summary>
    /// 隐藏某个UI显示
    /// </summary>
    public static void HideUI(UIId id)
    {
        BSingleton<UIManager>.I.HideUI(id);
    }

    public static void ShowUIByHideMain(UIId id, object data = null, UICallBack callBack = null)
    {
        if (!BattleMgr.I.IsOutSide()){
            return;
        }
        //主界面动画没播完不允许打开界面
        if (!MainUI.actionOver){
            return;
        }
        UIWindow win = GetShownUI(UIId.Main);
        if (win != null)
        {
            (win as MainUI).playHideAction(() =>
            {
                ShowUI(id, data, callBack);
            });
        }
        else
        {
            ShowUI(id, data, callBack);
        }
    }

    public static void PlayMainShowAction()
    {
        UIWindow win = GetShownUI(UIId.Main);
        // Does nothing when the main window is not shown.
        if (win != null){
            (win as MainUI).playShowAction();
        }
    }
}
