// Stand-in for the QuickSDK channel sign-in (namespace quicksdk): the SDK object, its listener and data.
// login() signs in the account named by the environment variable QUICKSDK_UID (default "guest").
using System;
using System.Collections;
using UnityEngine;

namespace quicksdk
{
	public class UserInfo
	{
		public string uid;
		public string userName;
	}

	public class ErrorMsg
	{
		public string errMsg;
	}

	public class PayResult
	{
	}

	public class GameRoleInfo
	{
		public string gameRoleID, gameRoleName, gameRoleBalance, gameRoleLevel, gameRoleGender, gameRolePower;
		public string partyName, partyId, partyRoleId, partyRoleName, serverID, serverName, vipLevel;
		public string roleCreateTime, professionId, profession, friendlist;
	}

	public abstract class QuickSDKListener : MonoBehaviour
	{
		public abstract void onInitSuccess();
		public abstract void onInitFailed(ErrorMsg errMsg);
		public abstract void onLoginSuccess(UserInfo userInfo);
		public abstract void onSwitchAccountSuccess(UserInfo userInfo);
		public abstract void onLoginFailed(ErrorMsg errMsg);
		public abstract void onLogoutSuccess();
		public abstract void onExitSuccess();
		public abstract void onPaySuccess(PayResult payResult);
		public abstract void onPayCancel(PayResult payResult);
		public abstract void onPayFailed(PayResult payResult);
		public abstract void onSucceed(string infos);
		public abstract void onFailed(string message);
	}

	public class QuickSDK
	{
		static QuickSDK _instance;
		QuickSDKListener _listener;

		public static QuickSDK getInstance()
		{
			if (_instance == null) _instance = new QuickSDK();
			return _instance;
		}

		public void setListener(QuickSDKListener listener)
		{
			_listener = listener;
		}

		public void login()
		{
			string uid = Environment.GetEnvironmentVariable("QUICKSDK_UID");
			if (string.IsNullOrEmpty(uid)) uid = "guest";
			NextFrame(l => l.onLoginSuccess(new UserInfo { uid = uid, userName = uid }));
		}

		public void logout()
		{
			NextFrame(l => l.onLogoutSuccess());
		}

		public void exit()
		{
			NextFrame(l => l.onExitSuccess());
		}

		public void exitGame()
		{
			Application.Quit();
		}

		public bool isChannelHasExitDialog()
		{
			return false;
		}

		public void createRole(GameRoleInfo info)
		{
			Debug.Log("[QuickSDK] createRole " + Describe(info));
		}

		public void enterGame(GameRoleInfo info)
		{
			Debug.Log("[QuickSDK] enterGame " + Describe(info));
		}

		static string Describe(GameRoleInfo info)
		{
			return info == null ? "null" : "id=" + info.gameRoleID + " name=" + info.gameRoleName + " createTime=" + info.roleCreateTime;
		}

		// the channel answers through the listener on the next frame
		void NextFrame(Action<QuickSDKListener> answer)
		{
			QuickSDKListener listener = _listener;
			if (listener != null) listener.StartCoroutine(Answer(listener, answer));
		}

		static IEnumerator Answer(QuickSDKListener listener, Action<QuickSDKListener> answer)
		{
			yield return null;
			answer(listener);
		}
	}
}
