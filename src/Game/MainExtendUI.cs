/*
 * A window whose init binds the close button to closing itself and the play button to OnClickPlay.
 * It also caches the "icon" loader and the "visible" controller for later use.
 */
using System.Collections;
using System.Collections.Generic;
using PelbeRio;
using FairyGUI;
using UnityEngine;

public class MainExtendUI : UIWindow
{
    private GLoader gameIcon;
    private Controller ctr;

    protected override void OnInit()
    {
        base.OnInit();
        AddButtonEvent("btn_close", CloseSelf);
        AddButtonEvent("btn_play", OnClickPlay);
        gameIcon = GetLoader("icon");
        ctr = getController("visible");
    }

    protected override void OnShown()
    {
    }

    private IEnumerator LoadMainImg()
    {
        yield return 0;
    }

    protected override void OnHideEnd()
    {
    }

    private void OnClickPlay()
    {
    }
}
