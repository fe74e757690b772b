/*
 * Holds string keys for SDK events, statistics events and video watch positions. Each key is a
 * static readonly string rather than a const, so callers read it at run time instead of copying it
 * in. SDK event keys carry an SDK_ prefix, while the record and video position keys equal their
 * field names.
 */
namespace PelbeRio
{
    // SDK 事件
    public class SDKEvent
    {
        // 应用切到后台
        public static readonly string OnAppPause = "SDK_OnAppPause";
        // 应用回到前台
        public static readonly string OnAppResume = "SDK_OnAppResume";
        // banner 显示
        public static readonly string OnBannerShow = "SDK_OnBannerShow";
        // banner 关闭
        public static readonly string OnBannerClosed = "SDK_OnBannerClosed";
        // 实名认证成功
        public static readonly string AuthenticationSuccess = "SDK_AuthenticationSuccess";
        // 防沉迷限制
        public static readonly string TimeLimitEvent = "SDK_TimeLimitEvent";
        // 手机注册成功
        public static readonly string PhoneRegisterSuccess = "SDK_PhoneRegisterSuccess";
        // 手机注册失败
        public static readonly string PhoneRegisterFailed = "SDK_PhoneRegisterFailed";
    }

    // 统计事件
    public class RecordEvent
    {
        // 注册用户
        public static readonly string RegisterUser = "RegisterUser";
    }

    // 看视频的位置（统计用）
    public class VideoPosition
    {
        /// <summary>
        /// Each video position value is spelled exactly as its field name, so a reported value
        /// reads the same as the code.
        /// </summary>
        public static readonly string AddDiamond = "AddDiamond";
        public static readonly string Speed = "Speed";
        public static readonly string Gift = "Gift";
        public static readonly string OpenContainer = "OpenContainer";
        public static readonly string DoubleGold = "DoubleGold";
        public static readonly string SettleReward = "SettleReward";
        public static readonly string SettleReceive = "SettleReceive";
    }
}
