// 游戏全局配置

public class GameCfg
{
    /// <summary>
    /// These are static readonly rather than const, so other assemblies read the current value at
    /// run time instead of compiling it in.
    /// </summary>
    public static readonly string DefaultUID = "default_accout";
    public static readonly bool UseQuickSDK = true;
    /// <summary>
    /// 开启实名认证
    /// </summary>
    public static readonly bool OpenCertification = false;
    /// <summary>
    /// 开启广告
    /// </summary>
    public static readonly bool OpenAd = false;
    // 发送手机验证码间隔
    public static readonly int SendPhoneInterval = 60;
    // 未登陆最大在线时间
    public static readonly int VisitorTime = 60 * 60;
    // 未成年人最大在线时间
    public static readonly int UnadultTime = 3 * 60 * 60 / 2;

    //屏蔽引导教学
    public static readonly bool CLOSE_GUIDE = false;
    // 1为30秒。2-15分钟,3-20分钟,4-25分钟。5-30分钟
    // 测试视频时间
    public static readonly int TEST_VIDEO_TIME = 1;
    /// <summary>
    /// 开启视频验收专场，保持视频时长
    /// </summary>
    public static readonly bool OPEN_VIDEO_TEST = false;

    /// <summary>
    /// 本次战斗是否成功
    /// </summary>
    public static readonly bool BATTLE_SUCCESS = false;

    #region sdk
    /// <summary>
    /// Read-only flag: switching SDK login means editing this value and rebuilding.
    /// </summary>
    public static readonly bool LOGIN_SDK = true;
    #endregion

    /// <summary>
    /// 场景尺寸
    /// </summary>
    public static readonly int SCREEN_WIDTH = 750;
    /// <summary>
    /// Together with SCREEN_WIDTH this forms one portrait resolution, 750×1334 (width/height ≈
    /// 0.562), so the two should change together.
    /// </summary>
    public static readonly int SCREEN_HEIGHT = 1334;

    /// <summary>
    /// 皮肤
    /// </summary>
    public static readonly int DEFAULT_SKIN_BODY = 12001;
    /// <summary>
    /// Paired with DEFAULT_SKIN_BODY above, giving one default id per skin part.
    /// </summary>
    public static readonly int DEFAULT_SKIN_HEAD = 11001;

    /// <summary>
    /// 初始值
    /// </summary>
    public static readonly int INIT_MASS = 100;
    /// <summary>
    /// 炸弹人总数
    /// </summary>
    public static readonly int PLAYER_COUNT = 14;
    /// <summary>
    /// 玩家ID偏移值
    /// </summary>
    public static readonly int PLAYER_ID_BASE = 100000;

    /// <summary>
    /// 刷礼包消耗次数
    /// </summary>
    public static readonly int GIFT_REFRESH_NUM = 3;

    /// <summary>
    /// 看视频得宝石
    /// </summary>
    public static readonly int WATCH_GET_DIAMOND = 100;
    /// <summary>
    /// 看视频直接减少4小时
    /// </summary>
    public static readonly int WATCH_REDUCE_TIME = 4 * 60 * 60;
    /// <summary>
    /// 每天最多观看视频次数
    /// </summary>
    public static readonly int WATCH_VIDEO_LIMIT = 5;
    /// <summary>
    /// 看视频cd
    /// </summary>
    public static readonly int WATCH_VIDEO_CD = 5 * 60;

    //金币倍数
    public static readonly int SHOP_GOLD_MULTIPLE = 5;

    /// <summary>
    /// 离线间隔必须大于10秒
    /// </summary>
    public static readonly int OFFLINE_SPACE = 10;

    public static readonly int SUPER_PROGRESS = 5;

    /// <summary>
    /// GetUpgradeCost returns food5 for level 5 and above, so under a cap of 6 each level below the
    /// cap has its own cost list.
    /// </summary>
    public static readonly int MONSTER_MAX_LEVEL = 6;

    //蛋的孵化位置
    public static readonly int EGG_POS_MAX = 3;

    public static readonly int GUIDE_MAX = 2;

    //不是新手后，点击进入下一个场景，如果快速点击几次，计算
    public static readonly float BANNER_TIMER = 3;

    //第一次赢比赛，提示 （城市index，玩了xx场，进行因素）
    public static readonly int FIRST_TIP_CITY = 3;
    /// <summary>
    /// Each tip rule combines a city index with a play count; with both counts at 1, the two tips
    /// differ only by city index, 3 for the first and 5 for the second.
    /// </summary>
    public static readonly int FIRST_TIP_PLAY_NUM = 1;
    //第二次赢比赛，提示
    public static readonly int SECOND_TIP_CITY = 5;
    public static readonly int SECOND_TIP_PLAY_NUM = 1;

    #region 图标路径
    /// <summary>
    /// Unlike the folder prefixes below, this is a complete UI package URL used as is; the others
    /// end in a slash so a name or id is appended, e.g. ITEM_ICON_PATH + 101 gives icon/item/101.
    /// </summary>
    public static readonly string GOLD_ICON_PATH = "ui://Common/icon_gold";
    public static readonly string MON_ICON_PATH = "icon/monster/";
    public static readonly string MON_NAME_PATH = "icon/monsterName/";
    /// <summary>
    /// A second set of monster name images, kept in its own folder beside MON_NAME_PATH.
    /// </summary>
    public static readonly string MON_NAME_PATH_2 = "icon/monsterName_2/";
    public static readonly string CITY_ICON_PATH = "icon/city/";
    public static readonly string ITEM_ICON_PATH = "icon/item/";
    public static readonly string EGG_ICON_PATH = "icon/egg/";
    /// <summary>
    /// Large egg icons, kept apart from the small ones in EGG_ICON_PATH.
    /// </summary>
    public static readonly string EGG_ICON_PATH_2 = "icon/eggBig/";
    #endregion

    #region app地址

    /// <summary>
    /// Store page links for the two mobile builds; these are absolute URLs, unlike the relative
    /// icon paths.
    /// </summary>
    public static readonly string GP_URL = "https://play.google.com/store/apps/details?id=com.example.game";
    public static readonly string IOS_URL = "https://itunes.apple.com/app/id0000000000";

    /// <summary>
    /// Social profile links, also absolute URLs, kept beside the store links.
    /// </summary>
    public static readonly string INS_URL = "https://www.instagram.com/example_game/";
    public static readonly string FB_URL = "https://www.facebook.com/example.game";
    public static readonly string TWITTER_URL = "https://twitter.com/example_game";
    #endregion
}
