/*
 * Adds nothing beyond the base UIWindow initialisation; its show and hide-end hooks do nothing.
 */
using PelbeRio;
using UnityEngine;

public class PolicyUI : UIWindow
{
    protected override void OnInit()
    {
        base.OnInit();
    }

    protected override void OnShown()
    {
    }

    protected override void OnHideEnd()
    {
    }
}
