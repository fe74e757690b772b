/*
 * One item table row read from JSON, with up to four crafting material arrays.
 */
namespace Table
{
    // 物品表
    public class TableItem
    {
        public int id;
        public string name;
        public string pic;
        public int[] frommap;      // 掉落城市
        public int[] material1;    // 合成材料 {物品id, 数量}
        public int[] material2;
        public int[] material3;
        public int[] material4;
    }
}
