/*
 * Wraps the Ads SDK for rewarded videos and banners. AddListener subscribes the four SDK events
 * and must run before any result can arrive. PlayVideo stores one pending callback, the load event
 * shows the video while that callback is pending, and the close event clears it and invokes it
 * with whether the video was watched. Banner show and hide are re-sent as SDKEvent notifications
 * through BEventMgr.
 */
using System;
using Ads;

namespace PelbeRio
{
    /// <summary>
    /// 广告管理：激励视频、banner
    /// </summary>
    public class ADMgr : BSingleton<ADMgr>
    {
        /// <summary>
        /// AdLoading 界面等待视频中
        /// </summary>
        public bool waitingVideo { get; set; }

        private Action<bool> _onResult;

        public void AddListener()
        {
            AdSdk.onRewardedVideoLoaded += OnVideoLoaded;
            AdSdk.onRewardedVideoClosed += OnVideoClosed;
            AdSdk.onBannerShown += OnBannerShown;
            AdSdk.onBannerHidden += OnBannerHidden;
        }

        /// <summary>
        /// 播放激励视频，没有准备好的视频时先显示等待界面并加载
        /// </summary>
        public void PlayVideo(string uiName, Action<bool> onResult)
        {
            BLog.Log("请求播放视频：" + uiName);
            // A second request before the close event replaces the earlier callback, so only the
            // latest caller is answered.
            _onResult = onResult;
            if (AdSdk.IsRewardedVideoReady)
            {
                AdSdk.ShowRewardedVideo();
                return;
            }
            // When no video is ready, the waiting UI is shown and a load starts; OnVideoLoaded
            // shows the video once loading succeeds.
            UIUtil.ShowUI(UIId.AdLoading);
            AdSdk.LoadRewardedVideo();
        }

        public void ShowBanner()
        {
            AdSdk.ShowBanner();
        }

        public void HideBanner()
        {
            AdSdk.HideBanner();
        }

        void OnVideoLoaded(bool ready)
        {
            BLog.Log("视频加载结果：" + ready);
            // Dispatched for failed loads too, with the ready flag as data.
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.REQUEST_AD_RESULT, ready);
            // After a close _onResult is null, so a later load event does not start playback on
            // its own.
            if (ready && _onResult != null)
            {
                AdSdk.ShowRewardedVideo();
            }
        }

        void OnVideoClosed(bool watched)
        {
            BLog.Log("视频播放结束，是否看完：" + watched);
            // Cleared before invoking, so a callback that calls PlayVideo again keeps its new
            // callback instead of having it wiped here.
            Action<bool> onResult = _onResult;
            _onResult = null;
            onResult?.Invoke(watched);
        }

        void OnBannerShown()
        {
            BSingleton<BEventMgr>.I.dispatchEvent(SDKEvent.OnBannerShow);
        }

        void OnBannerHidden()
        {
            BSingleton<BEventMgr>.I.dispatchEvent(SDKEvent.OnBannerClosed);
        }
    }
}
