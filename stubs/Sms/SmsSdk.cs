// Stand-in for the SMS verification service AuthorSDK calls (namespace Sms): sends a fresh random 4-digit code
// (printed, as the phone would show it) and checks it; answers on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sms
{
	public static class SmsSdk
	{
		public const int ActionGetCode = 1, ActionCommitCode = 2;

		static readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
		static readonly System.Random _random = new System.Random();

		public static void GetCode(string zone, string phone, Action<int, object> onComplete, Action<int, object> onError)
		{
			string code = _random.Next(10000).ToString("D4");
			_codes[zone + " " + phone] = code;
			Debug.Log("[Sms] code for " + zone + " " + phone + ": " + code);
			ServiceRunner.After(0, () => onComplete(ActionGetCode, phone));
		}

		public static void CommitCode(string zone, string phone, string code, Action<int, object> onComplete, Action<int, object> onError)
		{
			string key = zone + " " + phone, sent;
			bool ok = _codes.TryGetValue(key, out sent) && sent == code;
			if (ok) _codes.Remove(key);
			Debug.Log("[Sms] commit code for " + key + ": " + (ok ? "ok" : "wrong code"));
			ServiceRunner.After(0, () =>
			{
				if (ok) onComplete(ActionCommitCode, phone);
				else onError(ActionCommitCode, "wrong code");
			});
		}
	}
}
