// Stand-in for the ad network the game's ADMgr calls (namespace Ads): a rewarded video loads after 1 s and is
// watched to the end 2 s after it is shown (game time); the banner shows and hides on the next frame.
using System;
using UnityEngine;

namespace Ads
{
	public static class AdSdk
	{
		public static event Action<bool> onRewardedVideoLoaded;
		public static event Action<bool> onRewardedVideoClosed;
		public static event Action onBannerShown;
		public static event Action onBannerHidden;

		public static bool IsRewardedVideoReady { get; private set; }

		public static void LoadRewardedVideo()
		{
			Debug.Log("[Ads] load rewarded video");
			ServiceRunner.After(1f, () =>
			{
				IsRewardedVideoReady = true;
				Debug.Log("[Ads] rewarded video loaded");
				if (onRewardedVideoLoaded != null) onRewardedVideoLoaded(true);
			});
		}

		public static void ShowRewardedVideo()
		{
			if (!IsRewardedVideoReady)
			{
				Debug.Log("[Ads] show rewarded video: none is ready");
				ServiceRunner.After(0, () =>
				{
					Debug.Log("[Ads] rewarded video closed, not watched");
					if (onRewardedVideoClosed != null) onRewardedVideoClosed(false);
				});
				return;
			}
			Debug.Log("[Ads] show rewarded video");
			ServiceRunner.After(2f, () =>
			{
				IsRewardedVideoReady = false;
				Debug.Log("[Ads] rewarded video closed, watched to the end");
				if (onRewardedVideoClosed != null) onRewardedVideoClosed(true);
			});
		}

		public static void ShowBanner()
		{
			Debug.Log("[Ads] show banner");
			ServiceRunner.After(0, () =>
			{
				Debug.Log("[Ads] banner shown");
				if (onBannerShown != null) onBannerShown();
			});
		}

		public static void HideBanner()
		{
			Debug.Log("[Ads] hide banner");
			ServiceRunner.After(0, () =>
			{
				Debug.Log("[Ads] banner hidden");
				if (onBannerHidden != null) onBannerHidden();
			});
		}
	}
}
