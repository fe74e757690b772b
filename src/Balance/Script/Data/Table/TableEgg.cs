namespace Table
{
    // 蛋表
    public class TableEgg
    {
        public int id;
        public int monster;        // 孵化出的怪物
        public int time;           // 孵化秒数
        public string pic;
        public int producetype;    // EggType
        public int producevalue;   // 城市id 或 EggShop
    }
}
