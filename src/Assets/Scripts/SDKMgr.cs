/*
 * Holds SDK hooks. InitSdk is a coroutine that yields once. LogRequestVideo stores the position
 * that LoadVideoResult later logs with the request time and outcome. Pausing or resuming the app
 * is rebroadcast as an SDKEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelbeRio;

public class SdkMgr : BMonoSingleton<SdkMgr>
{
    private string VideoPos = String.Empty;

    public IEnumerator InitSdk()
    {
        yield return 0;
    }

    //分享应用
    public void shareApp()
    {
        string title = string.Empty;
        string url = GameCfg.GP_URL;
    }

    public void followApp()
    {
    }

    //自定义事件
    public void LogEvent(string name)
    {
    }

    public void LogRequestVideo(string position)
    {
        BLog.Log("FireBase统计 记录看视频位置：" + position);
        VideoPos = position;
    }

    public void LoadVideoResult(float time, bool success)
    {
        // The time is formatted to two decimals, so 1.2345 gives "1.23".
        string timeStr = time.ToString("0.00");
        if (success)
        {
            BLog.Log("FireBase统计 " + VideoPos + " 界面视频请求成功，时长：" + timeStr);
        }
        else
        {
            BLog.Log("FireBase统计 " + VideoPos + " 界面视频请求失败，时长：" + timeStr);
        }
    }

    void OnApplicationPause(bool pause)
    {
        BSingleton<BEventMgr>.I.dispatchEvent(pause ? SDKEvent.OnAppPause : SDKEvent.OnAppResume);
    }
}
