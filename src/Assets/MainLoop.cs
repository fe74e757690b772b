/*
 * Boots the game and drives its per-frame update. Start caps the frame rate, rescales the
 * resolution, shows the loading UI and runs LoadResources. Until that coroutine dispatches
 * LOAD_END and clears isLoading, Update runs only the event and UI loops.
 */
using PelbeRio;
using System.Collections;
using UnityEngine;
using Game.User;
using Table;


public class MainLoop : BMonoSingleton<MonoBehaviour>
{
    private bool isLoading = false;

    void Start()
    {
        Application.targetFrameRate = 30;

        // Rescales to a 320-dpi baseline, so 1080 pixels at 480 dpi gives 720. An unknown dpi of 0
        // falls back to 320, which keeps the native size.
        float dpi = Screen.dpi > 0 ? Screen.dpi : 320;
        int width = (int)(Screen.width * 320 / dpi);
        int height = (int)(Screen.height * 320 / dpi);
        Screen.SetResolution(width, height, true);

        UIManager.I.InitLoadingUI();
        UIUtil.ShowUI(UIId.Loading);
        isLoading = true;
        StartCoroutine(LoadResources());
    }

    void Update()
    {
        BEventMgr.I.Update();
        UIManager.I.UILoop(Time.deltaTime, Time.time, Time.frameCount);
        if (isLoading) return;

        City.DELTA_TIME = Time.deltaTime;
        BattleMgr.I.Update();
        EffectManager.I.Update(Time.deltaTime);
        ClientData.I.Update(Time.deltaTime);
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuickMgr.I.Exit();
        }
    }

    //用于启动的时候加载各类资源
    private IEnumerator LoadResources()
    {
        yield return StartCoroutine(SdkMgr.I.InitSdk());
        yield return StartCoroutine(DataCache.Init("data/"));
        UIManager.I.InitOtherAssets();
        yield return 0; //先跳一帧让fgui初始化
        EffectManager.I.InitGoldList(30);
        yield return 0;
        BEventMgr.I.dispatchEvent(GameEvent.LOAD_END);
        isLoading = false;
    }
}
