/*
 * A test window that counts down GameCfg.TEST_VIDEO_TIME seconds. When the countdown reaches zero
 * it sets _callBackData to true and switches the result controller. The ok button closes it at any
 * time.
 */
using PelbeRio;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

//测试用
public class TestVideoUI : UIWindow
{
	GTextField txtTime;
	Controller ctr;
	float timer;
	int leftTime;
	#region UIWindow
	protected override void OnInit()
	{
		base.OnInit();
		txtTime = GetTextField("txt_time");
		ctr = getController("result");
		AddButtonEvent("btn_ok", CloseSelf);
	}

	protected override void OnShown()
	{
		timer = 0f;
		ctr.SetSelectedIndex(0);
		leftTime = GameCfg.TEST_VIDEO_TIME;
		txtTime.text = leftTime.ToString();
		_callBackData = false;
	}

	protected override void OnHideEnd()
	{
		timer = 0.0f;
	}

	public override void Update(float dt, float now, int frame)
	{
		if(leftTime <= 0)
		{
			_callBackData = true;
			ctr.SetSelectedIndex(1);
			return;
		}
		timer += dt;
		// The timer is reset to zero rather than reduced by one, so any leftover fraction of a
		// second is dropped at each tick.
		if(timer >= 1.0f)
		{
			timer = 0.0f;
			--leftTime;
			txtTime.text = leftTime.ToString();
		}
	}

	#endregion
}
