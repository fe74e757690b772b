using PelbeRio;
using quicksdk;
using UnityEngine;

public class QuickHandle : QuickSDKListener
{
    [Tooltip("模拟器下玩家ID")]
    public string UserId;

    private void Start()
    {
        QuickSDK.getInstance().setListener(this);
        BSingleton<ADMgr>.I.AddListener();
    }

    /// <summary>
    /// 登录成功回调
    /// </summary>
    /// <param name="userInfo"></param>
    public override void onLoginSuccess(UserInfo userInfo)
    {
        BLog.Log("QuickSDK返回第三方登录成功: uid = " + userInfo.uid);
        BSingleton<QuickMgr>.I.SetUserInfo(userInfo);
        NetUtils.AccountLogin(userInfo.uid);
    }

    /// <summary>
    /// 切换账号成功回调
    /// </summary>
    /// <param name="userInfo"></param>
    public override void onSwitchAccountSuccess(UserInfo userInfo)
    {
        BLog.Log("QuickSDK返回第三方切换账号成功");
        BSingleton<QuickMgr>.I.BackToLogin(false, userInfo);
    }

    /// <summary>
    /// 登录失败回调
    /// </summary>
    /// <param name="errMsg"></param>
    public override void onLoginFailed(ErrorMsg errMsg)
    {
        BLog.Log("QuickSDK返回第三方登录失败:" + errMsg.errMsg);
    }

    /// <summary>
    /// 注销账号成功回调
    /// </summary>
    public override void onLogoutSuccess()
    {
        BLog.Log("QuickSDK返回第三方注销账号成功");
        BSingleton<QuickMgr>.I.BackToLogin();
    }

    /// <summary>
    /// 退出成功回调
    /// </summary>
    public override void onExitSuccess()
    {
        BLog.Log("QuickSDK返回第三方退出成功");
        QuickSDK.getInstance().exitGame();
    }

    /// <summary>
    /// 初始化成功回调
    /// </summary>
    public override void onInitSuccess()
    {
        BLog.Log("QuickSDK初始化成功");
    }

    /// <summary>
    /// 初始化失败回调
    /// </summary>
    /// <param name="errMsg"></param>
    public override void onInitFailed(ErrorMsg errMsg)
    {
        BLog.Log("QuickSDK初始化失败:" + errMsg.errMsg);
    }

    /// <summary>
    /// 支付成功回调
    /// </summary>
    /// <param name="payResult"></param>
    public override void onPaySuccess(PayResult payResult)
    {
    }

    /// <summary>
    /// 支付取消回调
    /// </summary>
    /// <param name="payResult"></param>
    public override void onPayCancel(PayResult payResult)
    {
    }

    /// <summary>
    /// 支付失败回调
    /// </summary>
    /// <param name="payResult"></param>
    public override void onPayFailed(PayResult payResult)
    {
    }

    /// <summary>
    /// 发送货币、道具成功回调
    /// </summary>
    /// <param name="infos"></param>
    public override void onSucceed(string infos)
    {
        BLog.Log("QuickSDK onSucceed:" + infos);
    }

    /// <summary>
    /// 发送货币、道具失败回调
    /// </summary>
    /// <param name="message"></param>
    public override void onFailed(string message)
    {
        BLog.Log("QuickSDK onFailed:" + message);
    }
}
