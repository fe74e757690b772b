/*
 * A waiting window shown while a video ad loads; it holds ADMgr.waitingVideo true until it hides.
 * A true REQUEST_AD_RESULT closes it at once and reports the elapsed time to SdkMgr as a success.
 * Without one, it changes the waiting state at City.AD_LOAD_TIME, then gives up at
 * City.AD_WAITING, reports failure and shows a tip.
 */
using PelbeRio;
using FairyGUI;
using UnityEngine;

public class AdLoading : UIWindow
{
	//计时
	float nextTime;
	Controller waiting;
	bool isHaveAd;
	float timer;
	#region UIWindow
	protected override void OnInit()
	{
		base.OnInit();
		waiting = getController("Waiting");
	}

	protected override void OnShown()
	{
		BSingleton<ADMgr>.I.waitingVideo = true;

		waiting.SetSelectedIndex(0);
		AddCustomEvent(GameEvent.REQUEST_AD_RESULT, Request);
		ShowSpine(City.RES_SPINE_WAITING, 100);
	}

	void Request(object data)
	{
		// The text must parse as a boolean. A false result keeps the window waiting for the
		// timeout.
		isHaveAd = System.Boolean.Parse(data.ToString());

		if(isHaveAd)
		{
			BMonoSingleton<SdkMgr>.I.LoadVideoResult(timer, true);
			CloseSelf();
		}
	}

	protected override void OnHideEnd()
	{
		timer = 0.0f;
		nextTime = 0f;
		isHaveAd = false;
		BSingleton<ADMgr>.I.waitingVideo = false;
	}

	public override void Update(float dt, float now, int frame)
	{
		timer += dt;
		if(!isHaveAd)
		{
			nextTime += dt;
			// AD_WAITING is only checked once AD_LOAD_TIME has passed, and nextTime stops growing
			// after a successful result.
			if(nextTime >= City.AD_LOAD_TIME)
			{
				waiting.SetSelectedIndex(1);
				//播放时间结束
				if(nextTime >= City.AD_WAITING)
				{
					BMonoSingleton<SdkMgr>.I.LoadVideoResult(timer, false);
					CloseSelf();
					UIUtil.ShowTip("暂无视频，请稍后重试");
				}
			}
		}
	}
	#endregion
}
