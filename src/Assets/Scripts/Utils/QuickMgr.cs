/*
 * Wraps QuickSDK channel calls for login, logout, exit and role reporting, and keeps the current
 * SDK user that these calls share. BackToLogin clears local data and waits half a second. It then
 * either calls NetUtils.AccountLogin with the stored uid or opens the Loading UI. Role reports are
 * built from the stored user, so SetUserInfo or BackToLogin with a user must run first.
 */
using PelbeRio;
using FairyGUI;
using quicksdk;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuickMgr : BSingleton<QuickMgr>
{
    private UserInfo _userInfo;

    /// <summary>
    /// 退回登录界面
    /// </summary>
    /// <param name="clearAllData"></param>
    /// <param name="userInfo"></param>
    public void BackToLogin(bool clearAllData = false, UserInfo userInfo = null)
    {
        // The user is stored before the Loading check, so it is kept even when the method returns
        // early, and a null argument forgets any earlier user.
        _userInfo = userInfo;
        LocalData.ClearData(clearAllData);
        if (UIUtil.CheckUIOpen(UIId.Loading))
        {
            return;
        }
        BSingleton<UIManager>.I.HideAllUI();
        // The delayed callback reads whatever user is stored when it fires, so a SetUserInfo call
        // within that half second changes the outcome.
        ActUtil.Delay(0.5f, () =>
        {
            if (!AutoLogin())
            {
                UIUtil.ShowUI(UIId.Loading, true);
                BLog.Log("回到登录界面");
            }
        });
    }

    public bool AutoLogin()
    {
        if (_userInfo != null)
        {
            BLog.Log("直接自动登录账号：" + _userInfo.uid);
            NetUtils.AccountLogin(_userInfo.uid);
            return true;
        }
        return false;
    }

    public void SetUserInfo(UserInfo userInfo)
    {
        _userInfo = userInfo;
    }

    public void Login()
    {
        BLog.Log("QuickSDK调用第三方登录");
        QuickSDK.getInstance().login();
    }

    public void Logout()
    {
        BLog.Log("QuickSDK调用第三方注销账号");
        QuickSDK.getInstance().logout();
    }

    public void Exit()
    {
        if (QuickSDK.getInstance().isChannelHasExitDialog())
        {
            BLog.Log("QuickSDK调用第三方退出方法");
            QuickSDK.getInstance().exit();
        }
        else
        {
            BLog.Log("QuickSDK调用自己退出方法");
            QuickSDK.getInstance().exit();
        }
    }

    public void CreateRole()
    {
        BLog.Log("QuickSDK记录玩家创建账号");
        QuickSDK.getInstance().createRole(CreateInfo(DateTime.Now));
    }

    public void EnterGame(DateTime time)
    {
        BLog.Log("QuickSDK记录玩家进入游戏");
        QuickSDK.getInstance().enterGame(CreateInfo(time));
    }

    private GameRoleInfo CreateInfo(DateTime time)
    {
        // Without a stored user this returns null, which is passed straight on to createRole or
        // enterGame.
        if (_userInfo == null)
        {
            return null;
        }
        // Only the create time varies, as seconds text, and every other field besides uid and name
        // is a fixed default.
        int createTimeToSecond = Util.TimeToSeconds(time);
        BLog.Log("时间：" + createTimeToSecond);
        GameRoleInfo info = new GameRoleInfo()
        {
            gameRoleID = _userInfo.uid,
            gameRoleName = _userInfo.userName,
            gameRoleBalance = "0",
            gameRoleLevel = "1",
            partyName = "无",
            serverID = "1",
            serverName = "默认服务器",
            vipLevel = "0",
            roleCreateTime = createTimeToSecond.ToString(),
            gameRoleGender = "0",
            gameRolePower = "0",
            partyId = "1",
            professionId = "1",
            profession = "无",
            partyRoleId = "1",
            partyRoleName = "无",
            friendlist = "无"
        };
        return info;
    }
}
