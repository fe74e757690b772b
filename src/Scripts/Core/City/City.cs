/*
 * Holds the game's tuning values, resource paths and sound paths as public static fields of one
 * class with no methods. None are const or readonly, so any code can read or overwrite them while
 * the game runs, and every later reader sees the change. Some initializers read earlier fields:
 * GRID_SIZE reads GRID_COL, and the RES_ paths read their folder prefixes. C# runs static
 * initializers in textual order, so those fields must stay below what they read. DebuffFrozen
 * reads five of these values: the frame step, the freeze duration, the ice Spine path, the monster
 * sorting layer and the freeze sound.
 */
using UnityEngine;
class City
{
    /// <summary>
    /// All debug switches start off, and as plain static fields they can be flipped from any code
    /// while the game runs.
    /// </summary>
    public static bool DEBUG_INFO = false;
    public static bool MAP_SCROLL_TEST = false;
    public static bool MAP_TOUCH_TEST = false;
    public static bool DEBUG_STAGE_LABEL = false;
    public static bool DEBUG_STOP_AUTOMOVE = false;
    public static bool DEBUG_DAMAGE_BUILDING = false;
    public static bool DEBUG_MONSTER_SET_POS = false;
    public static bool DEBUG_MOVE_ONKEY = false;
    public static bool DEBUG_SHOW_GRID = false;
    public static bool DEBUG_SHOW_DAMAGE_GRID = false;
    public static bool DEBUG_SPEED_UP = false;
    public static int DEBUG_SPEED_UP_TIMES = 1;


    public static int GRID_LINE = 16;
    public static int GRID_COL = 32;
    public static int GRID_COL_MAX = 52;
    /// <summary>
    /// Computed once, when the class is first used, with integer division. A screen width of 720
    /// gives 720 / 32 = 22 and drops the .5, so GRID_COL * GRID_SIZE can fall short of the width.
    /// GRID_COL must be initialized above this line: placed below, it would still be 0 here, and
    /// the division would throw during type initialization. Changing GRID_COL later at runtime does
    /// not update this value.
    /// </summary>
    public static int GRID_SIZE = GameCfg.SCREEN_WIDTH / GRID_COL;

    /// <summary>
    /// Each of these is a separate two-element array. Writing an element of BUILDING_BIG leaves
    /// BUILDING_ETC unchanged, even though both start as { 3, 4 }, and the array contents stay
    /// writable.
    /// </summary>
    public static int[] BUILDING_BIG = { 3, 4 };
    public static int[] BUILDING_SMALL = { 8, 13 };
    public static int[] BUILDING_TREE = { 9, 15 };
    public static int[] BUILDING_ETC = { 3, 4 };
    public static float BUILDING_GIANT = 1.3f;
    public static float BUILDING_Z = 1.3f;

    /// <summary>
    /// Holds fifteen ascending values. DROP_CHANCE below also has fifteen entries, so code that
    /// indexes both at the same position needs the two lists kept the same length.
    /// </summary>
    public static int[] DROP_DISTANCE = { 300, 600, 1000, 1500, 2300, 3500, 5200, 7500, 10500, 14300, 19000, 24600, 31200, 38900, 47800 };
    public static int[] DROP_CHANCE = { 200, 100, 100, 100, 50, 50, 50, 50, 20, 20, 20, 10, 10, 10, 10 };
    /// <summary>
    /// Each entry repeats the previous one and appends one more comma-separated token, giving one,
    /// two and then three tokens.
    /// </summary>
    public static string[] DROP_FIXED_ITEMS = { "500_3001", "500_3001,1000_3004", "500_3001,1000_3004,1500_3012" };

    /// <summary>
    /// This is a fixed step, not a measured frame time. DebuffFrozen adds it once per Process call,
    /// so its timings count calls. At 0.016 per call, they match real time only when calls run
    /// about 62.5 times a second.
    /// </summary>
    public static float DELTA_TIME = 0.016f;
    public static float EXTRA_RATIO = 0.5f;

    /// <summary>
    /// SPEED_MAX is ten times SPEED_BASE (1200 / 120).
    /// </summary>
    public static int SPEED_BASE = 120;
    public static int SPEED_MAX = 1200;


    public static int TIME_MAX = 30;
    public static float TIME_RUSH = 3f;
    public static float TIME_GAME = 8f;
    public static float GAME_OVER_WAITING = 2f;

    public static float RUSH_SPEED_POWER = 1.5f;
    public static float ARROW_RATIO = 0.5f;
    public static int HIT_EDGE_REDUCE = 200;
    public static float SPEED_LESS_TIME = 0.3f;

    public static int MAX_CLOUD_CACHE = 30;
    public static int MAX_IMPACT_CACHE = 100;
    public static int MAX_EXPLODE_CACHE = 10;
    public static int MAX_DEBRIS_CACHE = 100;
    public static int MAX_COIN_CACHE = 100;
    public static int MAX_RUSH_CACHE = 100;

    public static float COIN_OUT_SPEED = 15f;
    public static float COIN_SPEED = 35f;

    /// <summary>
    /// Evaluates to 14400 (4 * 60 * 60).
    /// </summary>
    public static int COLLECT_TIME = 4 * 60 * 60;


    // 能量
    public static int SKILL_ENERGY = 3;

    // 天气相关
    public static float WEATHER_REDUCE = 0.5f;
    public static float WEATHER_PERCENT = 50f;
    public static float WEATHER_HEAVY_LASTS = 5f;
    public static float WEATHER_HEAVY_INTERVAL = 5f;




    //技能相关
    public static int MAX_GHOST_CACHE = 20;
    public static float SKILL_GHOST_INITFADE = 0.9f;
    public static float SKILL_GHOST_FADETIME = 0.3f;
    public static float SKILL_GHOST_SCALE = 1.6f;
    public static float SKILL_GHOST_SCALE_FINAL = 0.5f;
    public static float SKILL_GIANT_MONSTER_SCALE_TIME = 0.4f;
    public static float SKILL_GIANT_MONSTER_REDUCE_TIME = 0.4f;

    public static int SKILL_GIANT_MONSTER_REDUCE_NUM = 3;
    public static int SKILL_GIANT_MONSTER_BIG_NUM = 3;

    public static float SKILL_GIANT_CAMERA_TIME = 0.9f;
    public static float SKILL_GIANT_LASTS = 5f;

    public static float SKILL_JUMP_UP_TIME = 0.4f;
    public static float SKILL_JUMP_DOWN_TIME = 0.05f;
    public static float SKILL_JUMP_BODY_SCALE = 2.5f;
    public static float SKILL_JUMP_SHADDOW_SCALE = 0.5f;
    public static float SKILL_JUMP_HEIGHT = 2f;

    public static float SKILL_BEFORE_TIME = 0.15f;
    public static float SKILL_BEFORE_SCALE = 0.5f;
    public static float SKILL_Y_TIME = 0.1f;
    public static float SKILL_Y_SCALE = 2.9f;
    public static float SKILL_FINALLY_TIME = 0.1f;
    public static float SKILL_FINALLY_SCALE = 0.1f;

    public static float SKILL_JUMP_RATE = 0.33f;
    public static float SKILL_JUMP_DISTANCE = 300f;

    public static float SKILL_ROTATE_SPEED = 10f;
    public static float SKILL_ROTATE_TIME = 3f;
    public static float SKILL_ROTATE_SLOWER = 0.8f;


    public static float SKILL_ACC_TIME = 0.01f;
    public static float SKILL_RETARD_TIME = 0.03f;
    public static float SKILL_FIXED_SPEED = 400f;
    public static float SKILL_ACC_RATE = 0.3f;
    public static float SKILL_ACC_CONTINUED = 1f;

    public static float SKILL_FINAL_UP_TIME = 0.65f;
    public static float SKILL_FINAL_DOWN_TIME = 0.01f;
    public static float SKILL_FINAL_BODY_SCALE = 1.3f;
    public static float SKILL_FINAL_SHADOW_SCALE = 0.5f;
    public static float SKILL_FINAL_HEIGHT = 6f;

    public static float FINAL_BEFORE_TIME = 0.5f;
    public static float FINAL_BEFORE_SCALE = 0.5f;
    public static float FINAL_Y_TIME = 0.03f;
    public static float FINAL_Y_SCALE = 2f;
    public static float FINAL_FINALLY_TIME = 0.02f;
    public static float FINAL_FINALLY_SCALE = 0.1f;


    public static float WEATHER_MASK_FADE = 0.5f;
    public static float WEATHER_MASK_ALPHA = 0.2f;
    public static int WEATHER_THUNDER_FLASH_COUNT = 3;
    public static float WEATHER_THUNDER_FLASH_TIME = 0.07f;
    public static float WEATHER_THUNDER_MASK_ALPHA = 0.3f;

    /// <summary>
    /// The heavy counts are five times the normal ones for both rain and snow (100 against 20).
    /// </summary>
    public static int RAIN_COUNT_NORMAL = 20;

    public static int RAIN_COUNT_HEAVY = 100;

    public static int SNOW_COUNT_NORMAL = 20;
    public static int SNOW_COUNT_HEAVY = 100;
    public static float SNOW_FADE_SPEED = 0.05f;
    public static float SNOW_DROP_SPEED = 0.02f;


    public static float SNOW_LASTS_TIME = 2;
    /// <summary>
    /// DebuffFrozen holds its frozen step for this long. With DELTA_TIME at 0.016 that takes 63
    /// Process calls, since 62 calls reach only 0.992.
    /// </summary>
    public static float FREEZE_LASTS_TIME = 1;

    public static float[] THUNDER_OUTSIDE_TIME = { 10, 20 }; //雷的时间范围
    public static int[] THUNDER_AREA = { 8, 4 }; // 雷的范围
    public static float WEATHER_THUNDER_SHOCK_LASTS = 0.8f;
    public static float WEATHER_THUNDER_PALSY_LASTS = 4f;


    // 炸弹
    public static float BOMB_SPEED = 0.2f;
    public static float BOMB_HITTING_SPEED = 0.13f;
    public static float BOMB_HIT_DISTANCE = 4f;
    public static int BOMB_SCALE_FRAME = 3;
    public static float BOMB_SCALE = 0.1f;
    public static float BOMB_AREA = 0.5f;
    public static float BOMB_AREA_OFFSET = 0.05f;


    // 怪物相关
    public static float MONSTER_SCALE = 0.25f;
    public static int MONSTER_GRID = 2;
    public static float SHADDOW_SCALE = 0.45f;
    public static float MONSTER_PERFECT_SCALE = 0.5f;

    // 箭相关
    public static int ARROW_POS = 350;
    public static int ARROW_SPEED = 120;
    public static int ARROW_ROTATION = 40;
    public static float ARROW_SCALE = 1;


    public static int ZAZA_NUM = 5;
    public static int GROUND_NUM = 6;
    public static int GROUND_START_HEIGHT = 1000;

    public static float AD_LOAD_TIME = 2f;
    public static float AD_WAITING = 10f;




    /// <summary>
    /// Sorting layers rise in this order. DebuffFrozen draws its ice effect at Z_MONSTER + 2 =
    /// 29802, which stays below Z_EFFECT (29900) as long as the gap of 100 is kept.
    /// </summary>
    public static int Z_GROUND = 1;
    public static int Z_STAGE = 100;
    public static int Z_MONSTER = 29800;
    public static int Z_EFFECT = 29900;
    public static int Z_TOP = 30000;
    public static int Z_MAX = 40000;


    public static string RES_CITY_COMMON = "city/common/";
    /// <summary>
    /// RES_CITY_OTHER_PATH must stay above the paths built from it. Declared below them, it would
    /// still be null when they are initialized, and concatenating null would leave bare names such
    /// as "arrow_bg" with no folder.
    /// </summary>
    public static string RES_CITY_OTHER_PATH = "city/other/";
    public static string RES_ARROW_BG = RES_CITY_OTHER_PATH + "arrow_bg";
    public static string RES_ARROW = RES_CITY_OTHER_PATH + "arrow";
    public static string RES_SHADDOW = RES_CITY_OTHER_PATH + "shadow";
    public static string RES_GRID = RES_CITY_OTHER_PATH + "grid";
    public static string RES_COIN = RES_CITY_OTHER_PATH + "coin";
    public static string RES_DEBUG_BG = RES_CITY_OTHER_PATH + "bg_debug";
    public static string RES_RUSH = RES_CITY_OTHER_PATH + "rush";
    public static string RES_RUN = RES_CITY_OTHER_PATH + "run";
    public static string RES_WHITE = RES_CITY_OTHER_PATH + "white";


    public static string RES_ICON_MONSTER = "icon/monster/";
    public static string RES_SPINE_MONSTER = "ani/monster/";
    public static string RES_SPINE_EFFECT = "ani/effect/";

    /// <summary>
    /// These are written out in full rather than built from RES_SPINE_EFFECT, so changing
    /// RES_SPINE_EFFECT leaves these three paths unchanged.
    /// </summary>
    public static string RES_SPINE_FINAL = "ani/effect/finalbomb/boom";
    public static string RES_SPINE_IMPACT = "ani/effect/impact/skeleton";
    public static string RES_SPINE_INCUBATION = "ani/effect/incubationProcess/skeleton";

    public static string RES_SPINE_CITY_FIRE = "ani/city/skeleton";

    public static string RES_SPINE_GUIDE = "ani/guide/skeleton";

    public static string RES_SPINE_HEART = "ani/expression/biaoqing";

    // 金币
    public static string RES_SPINE_GOLD = "ani/gold/skeleton";
    public static string RES_SPINE_EGGTIME = "ani/egg/skeleton";
    public static string RES_SPINE_WAITING = "ani/adLoading/skeleton";
    /// <summary>
    /// Built from RES_SPINE_EFFECT, giving "ani/effect/bgeffect/skeleton". The same ordering rule
    /// as for the paths above applies here and to the RES_EFFECT_ fields below.
    /// </summary>
    public static string RES_SPINE_BGEFFECT = RES_SPINE_EFFECT + "bgeffect/skeleton";
    public static string RES_SPINE_NEWCITY = RES_SPINE_EFFECT + "newcity/skeleton";


    public static string RES_EFFECT_EXPLODE = RES_SPINE_EFFECT + "explode/explode";
    public static string RES_EFFECT_BOMB = RES_SPINE_EFFECT + "bomb/skeleton";
    public static string RES_EFFECT_SMOKE = RES_SPINE_EFFECT + "bomb/yanwu/skeleton";

    public static string RES_EFFECT_BANANA = RES_SPINE_EFFECT + "banana/xuanyun";
    public static string RES_EFFECT_PERFECT = RES_SPINE_EFFECT + "perfect/juqi";
    public static string RES_EFFECT_SPEED_LEFT = RES_SPINE_EFFECT + "speed/left";
    public static string RES_EFFECT_SPEED_RIGHT = RES_SPINE_EFFECT + "speed/right";
    public static string RES_EFFECT_BIGSMOKE = RES_SPINE_EFFECT + "bigsmoke/skeleton";

    /// <summary>
    /// This is a folder prefix ending in '/', while the two names below carry no folder of their
    /// own.
    /// </summary>
    public static string RES_WEATHER_RAIN = "ani/weather/rain/";
    public static string RES_WEATHER_RAIN_NAME_1 = "rain1";
    public static string RES_WEATHER_RAIN_NAME_2 = "rain2";
    public static string RES_WEATHER_SNOW = "ani/weather/snow/snow";

    public static string RES_WEATHER_CLOUD = "ani/weather/cloud/cloud";

    public static string RES_WEATHER_THUNDER_LIGHTING = "ani/weather/thunder/lighting/skeleton";
    public static string RES_WEATHER_THUNDER_WARNING = "ani/weather/thunder/warning/skeleton";

    public static string RES_DEBUFF_BILIBILI = "ani/debuff/bilibili/skeleton";
    /// <summary>
    /// DebuffFrozen loads this through SpineFactory when a freeze begins and returns it to the pool
    /// afterward.
    /// </summary>
    public static string RES_DEBUFF_FREEZE = "ani/debuff/freeze/skeleton";

    public static string RES_BUILDING_TRAPSPRING = "ani/building/trapspring/tanshe";
    public static string RES_BUILDING_TRAPBANANA = "ani/building/banana/skeleton";
    public static string RES_BUILDING_ACCELERATE = "ani/building/accelerate/skeleton";
    public static string RES_BUILDING_ENERGY_GIANT = "ani/building/giant/skeleton";
    public static string RES_BUILDING_ENERGY_ZRUSH = "ani/building/zrush/skeleton";


    //声音效果

    // ---- BGM ----
    public static string MUSIC_BGM_MAIN = "music/bgm_main";
    public static string MUSIC_BGM_GAME = "music/bgm_game";
    public static string MUSIC_NEW_RECORD = "music/game_new_record";

    // ---- Game ----
    public static string MUSIC_START_NORMAL = "music/game_start_normal";
    public static string MUSIC_START_PERFECT = "music/game_start_perfect";
    public static string MUSIC_HIT_EDGE = "music/game_hit_edge";
    public static string MUSIC_DESTROY_1 = "music/game_hit_build_1";
    public static string MUSIC_DESTROY_2 = "music/game_hit_build_2";

    public static string MUSIC_BOMB_FLY_OUT = "music/game_bomb_fly_out";
    public static string MUSIC_BOMB_HIT = "music/game_bomb_hit";

    public static string MUSIC_TRAP_SPRINGJUMP = "music/game_trap_spring";
    public static string MUSIC_TRAP_OBSTACLE = "music/game_trap_obstacle";
    public static string MUSIC_TRAP_BANANA = "music/game_trap_banana";

    public static string MUSIC_GAIN_ENERGY = "music/game_gain_energy";


    /// <summary>
    /// DebuffFrozen plays this at the moment the freeze animation starts.
    /// </summary>
    public static string MUSIC_BUFF_FREEZE = "music/game_buff_freeze";
    public static string MUSIC_BUFF_PALSY = "music/game_buff_palsy";
    public static string MUSIC_BUFF_SOAKING = "music/game_buff_soaking";

    public static string MUSIC_ITEM_DROP = "music/game_item_drop";

    public static string MUSIC_WEATHER_RAIN = "music/game_weather_rain";
    public static string MUSIC_WEATHER_SNOW = "music/game_weather_snow";
    public static string MUSIC_WEATHER_THUNDER = "music/game_item_thunder";

    // ---- UI ----
    public static string MUSIC_UI_BTN = "music/ui_btn";
    public static string MUSIC_UI_OPEN = "music/ui_open";
    public static string MUSIC_UI_CLOSE = "music/ui_close";
    public static string MUSIC_UI_GET_GOLD = "music/ui_get_gold";
    public static string MUSIC_UI_GET_ITEM = "music/ui_get_item";
}
