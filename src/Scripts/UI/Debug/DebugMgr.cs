/*
 * Debug tooling: a draggable floating button that opens the debug window, toggle buttons that
 * store boolean debug switches through BStorage, and a text box that sends a GM command to the
 * server. DebugBoxButton reads its checked state through DebugMgr.CheckDebug when Index is
 * assigned, and writes it back through SetDebugValue on click. Both calls map the DebugType to a
 * DebugKey string with GetKeyByType. GMType and DebugKey only hold string constants.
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

public class DebugBoxButton : GButton
{
	public int _index;

	public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        onClick.Add(OnClickBtn);
    }

	/// <summary>
	/// Index has to be assigned after construction to sync selected with the stored value; the int
	/// is cast straight to DebugType.
	/// </summary>
	public int Index
	{
		get { return _index; }
		set {
			_index = value;
			selected = DebugMgr.CheckDebug((DebugType)_index);
		}
	}
	void OnClickBtn()
	{
		// Stores whatever selected holds when the click handler runs, under the key for this
		// button's type.
		DebugMgr.SetDebugValue((DebugType)Index, selected);
	}
}

public class GMNode : GComponent
{
	GTextInput txtInput;
	GButton sendBtn;

	public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

		txtInput = GetChild("txt_input").asTextInput;
		sendBtn = GetChild("btn_send").asButton;
        sendBtn.onClick.Add(OnClickSendGM);
    }

	void OnClickSendGM()
	{
		// Empty input shows a tip and sends nothing.
		if (string.IsNullOrEmpty(txtInput.text))
		{
			UIUtil.ShowTip("请输入GM指令");

			return;
		}
		
		NetUtils.SendGM(txtInput.text);
	}

	/// <summary>
	/// 重置
	/// </summary>
	public void Reset()
	{
		txtInput.text = "";
	}
}

public class GMType {
    public static readonly string OpenAllMonster = "openAllMonster";
    public static readonly string OpenAllItem = "openAllItem";
    public static readonly string OpenAllCity = "openAllCity";
    public static readonly string OpenAllEgg = "openAllEgg";
    public static readonly string OpenBattleWin = "openBattleWin";
    public static readonly string AddItem = "addItem";
    public static readonly string AddGold = "addGold";
    public static readonly string AddGem = "addGem";
}

public class DebugKey {
    // 切换测试广告服模式
    public static readonly string AdTestMode = "AdTestMode";
    // 输入账号开关
    public static readonly string InputAccount = "InputAccount";
    // 清空存档开关
    public static readonly string ClearData = "ClearData";
    // 打开分析工具开关
    public static readonly string OpenProfile = "OpenProfile";
    // 显示大小屏选项
    public static readonly string SetResolution = "SetResolution";
}

public class DebugMgr {
	private static GButton debugBtn;

	/// <summary>
	/// The button is created once and reused; hiding only clears visible and leaves it in GRoot.
	/// </summary>
	public static void SwitchDebugBtn(bool visible)
	{
		if (visible)
		{
			if (debugBtn == null)
			{
				debugBtn = UIPackage.CreateObject("Debug", "DebugSwitch").asButton;
				// Drag bounds use the root size at creation time, and sortingOrder 500 draws it
				// above siblings with a lower order.
				debugBtn.dragBounds = new Rect(0, 0, GRoot.inst.width, GRoot.inst.height);
				debugBtn.sortingOrder = 500;
				debugBtn.draggable = true;

				debugBtn.SetXY(100, 100);
				debugBtn.onClick.Add(()=>{
					UIUtil.ShowUI(UIId.Debug);
				});

				GRoot.inst.AddChild(debugBtn);
			}

			debugBtn.visible = true;
		}
		else
		{
			if (debugBtn != null)
			{
				debugBtn.visible = false;
			}
		}
    }

	/// <summary>
	/// 检查debug设置
	/// </summary>
	public static bool CheckDebug(DebugType type)
	{
		// A type with no key returns false without reading storage.
		var key = GetKeyByType(type);
		if (string.IsNullOrEmpty(key))
			return false;
		return BStorage.I.getBool(key);
	}

	public static void SetDebugValue(DebugType type, bool value)
	{
		var key = GetKeyByType(type);

		if (!string.IsNullOrEmpty(key))
		{
			BLog.Log(string.Format("Debug 设置 {0} 状态 {1}", key, value));
			BStorage.I.setBool(key, value);
		}
	}

	/// <summary>
	/// Only four types have a case; any other type yields an empty string, which CheckDebug treats
	/// as false and SetDebugValue ignores.
	/// </summary>
	private static string GetKeyByType(DebugType type)
	{
        var key = string.Empty;

        switch (type)
        {
            case DebugType.AdTestMode:
                key = DebugKey.AdTestMode;
                break;
            case DebugType.OpenProfile:
                key = DebugKey.OpenProfile;
                break;
            case DebugType.InputAccount:
                key = DebugKey.InputAccount;
                break;
            case DebugType.SetResolution:
                key = DebugKey.SetResolution;
                break;
        }

        return key;
    }
}
