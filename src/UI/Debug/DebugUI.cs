/*
 * Debug window that numbers its option buttons, reports GM command responses as tips and can
 * return to login.
 */
using System;
using PelbeRio;
using FairyGUI.Utils;
using UnityEngine;
using FairyGUI;
using PelbeRio.Common;
using PelbeRio.Extend;
using Game.Config;
using Game.User;

public class DebugUI : UIWindow
{
	private GButton clearBtn;

    protected override void OnInit()
    {
        base.OnInit ();

		this.clearBtn = GetButton("btn_clear_data");
        AddButtonEvent("btn_ok", CloseSelf);
        AddButtonEvent("btn_back_login", OnClickBackLogin);

		var list = GetChildByName("debugOptions").asCom.GetChild("list").asList;
		// Each list child must be a DebugBoxButton; its Index is its position in the list.
		for (int i = 0; i < list.numChildren; i++)
		{
			var btn = list.GetChildAt(i) as DebugBoxButton;
			btn.Index = i;
		}
    }

	protected override void OnShown()
    {
		AddCustomEvent(GameEvent.NetGMRep, OnNetGMBack);
    }

	void OnNetGMBack(object data)
	{
		var msg = Util.NetObjToClient<S2CGMResponse>(data);
		if (msg != null)
		{
			// Result 0 is success, e.g. gmMsg "addgold" shows "[ addgold ] 操作成功"; otherwise the
			// response's errMsg follows the command text.
			if (msg.result == 0)
			{
				UIUtil.ShowTip("[ " + msg.gmMsg + " ] 操作成功");
			}
			else
			{
				UIUtil.ShowTip("[ " + msg.gmMsg + " ] " + msg.errMsg);
			}
		}
	}

	private void OnClickBackLogin()
	{
		DebugMgr.SwitchDebugBtn(false);
		// Passes the clear-data button's selected state into BackToLogin.
		BSingleton<QuickMgr>.I.BackToLogin(this.clearBtn.selected);
	}
}
