/*
 * One city table row read from JSON; time and weather store enum values as plain ints, so they
 * must be cast to be used as those enums.
 */
namespace Table
{
    // 城市表
    public class TableMap
    {
        public int id;
        public int distance;       // 目标距离
        public int monster;        // 通关上一城市解锁的蛋
        public int offline;        // 离线金币（每10秒）
        public string unlock;
        public string icon;
        public string pic;
        public string head;
        public string scenepath;   // 场景资源目录
        public int reduce;         // 力量、速度等级减免
        public int time;           // CityTimeType
        public int weather;        // WeatherType
    }
}
