/*
 * Guide window that moves its hole graph to the rectangle from the GuideParam it was opened with
 * and plays the guide Spine over it. It hides the Spine once closing ends.
 */
using PelbeRio;
using FairyGUI.Utils;
using UnityEngine;
using FairyGUI;
using PelbeRio.Common;
using PelbeRio.Extend;
using Game.Config;
using Game.User;

/// <summary>
/// 指引界面
/// </summary>
public class GuideUI : UIWindow
{
    GGraph hole;
    CommonSpine spineObj;
    public static bool isGuideEgg = false;

    protected override void OnInit()
    {
        base.OnInit();
        hole = GetGraph("hole");
        spineObj = GetChildByName("commonSpine") as CommonSpine;
    }
    protected override void OnShown()
    {
		GuideParam param = _initParam as GuideParam;
		// Without a GuideParam nothing is moved or played.
		if (param != null)
		{
			hole.SetPosition(param.pos.x, param.pos.y, 0);
			hole.SetSize(param.width, param.height);

			spineObj.ShowSpine(City.RES_SPINE_GUIDE, 100);
			spineObj.Play("animation");
		}
	}

	protected override void OnHideEnd()
	{
		spineObj.Hide();
	}

    public override void Update(float dt, float now, int frame)
    {
    }
}
