/*
 * Loading window that plays transition t0 endlessly (times -1, no delay) while shown and stops it
 * once hiding finishes.
 */
using PelbeRio;
using FairyGUI.Utils;
using UnityEngine;
using FairyGUI;
using PelbeRio.Common;
using PelbeRio.Extend;
using Game.Config;
using Game.User;

public class NetLoadingUI : UIWindow
{
    Transition ani;

    protected override void OnInit()
    {
        base.OnInit ();

        ani = this.getTransition("t0");
    }

    protected override void OnShown()
    {
        ani.Play(-1, 0, null);
    }

    protected override void OnHideEnd()
    {
        ani.Stop();
    }
}
