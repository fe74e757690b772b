/*
 * Popup for restricted play: on show it picks the title, description and controller page from
 * AuthorSDK's authentication flag and limit type. OK then opens authentication on page 0 or
 * returns to login, and cancel always returns to login.
 */
using PelbeRio;
using FairyGUI;

public class TimeLimitPop : UIWindow
{
	private Controller ctr;
	private GTextField txtTitle;
	private GTextField txtDesc;
	#region UIWindow
	protected override void OnInit()
	{
		base.OnInit();
		ctr = getController("type");
		txtTitle = GetTextField("title");
		txtDesc = GetTextField("txt_desc");
		AddButtonEvent("btn_cancal", OnClickCancel);
		AddButtonEvent("btn_ok", OnClickOk);
	}

	void OnClickCancel()
	{
		CloseSelf();
		BSingleton<QuickMgr>.I.BackToLogin();
	}

	void OnClickOk()
	{
		CloseSelf();
		if(ctr.selectedIndex == 0)
		{
			UIUtil.ShowUI(UIId.AuthenticationUI);
		}
		else
		{
			BSingleton<QuickMgr>.I.BackToLogin();
		}
	}

	protected override void OnShown()
	{
		bool hasAuthen = BMonoSingleton<AuthorSDK>.I.HasAuthentication();
		AutherLimitType type = BMonoSingleton<AuthorSDK>.I.LimitType;
		string titleStr = "未成年人受限";
		string descStr = "";
		// Verified accounts get page 1 and keep the default title; only the daily-time and night
		// limits set a description.
		if(hasAuthen)
		{
			ctr.SetSelectedIndex(1);
			switch(type)
			{
				case AutherLimitType.UnadultTimeLimit:
				descStr = "您今日累计游戏时间已经超过1.5小时，根据防沉迷规则，您今日无法继续游戏。请合理安排游戏时间，劳逸结合。";
				break;
				case AutherLimitType.UnadultNightLimit:
				descStr = "暂时不能进入游戏，根据防沉迷规则，在每日22:00-次日8:00无法进入游戏。请合理安排游戏时间，劳逸结合。";
				break;
			}

		}
		else
		{
			// Unverified accounts get page 0, whose OK leads to authentication; UnadultTimeLimit
			// and any unlisted type leave the description empty.
			ctr.SetSelectedIndex(0);
			titleStr = "未实名账号受限";
			switch(type)
			{
				case AutherLimitType.UnadultNightLimit:
				descStr = "由于您的账号未进行实名，暂时不能进入游戏，在每日22:00-次日8:00无法进入游戏。请合理安排游戏时间，劳逸结合。";
				break;
				case AutherLimitType.UnadultTimeLimit:
				break;
				case AutherLimitType.VisitorLimit:
				descStr = "您今日累计游戏时间已经超过1小时，由于您的账号未进行实名，您今日无法继续游戏。请合理安排游戏时间，劳逸结合。";
				break;
				
			}
		}
		txtTitle.text = titleStr;
		txtDesc.text = descStr;
	}

	protected override void OnHideEnd()
	{

	}
	#endregion
}
