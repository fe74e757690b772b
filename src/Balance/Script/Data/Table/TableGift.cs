/*
 * One weighted row of the gift table, read from JSON.
 */
namespace Table
{
    // 礼包表
    public class TableGift
    {
        public int id;
        public int height;         // 权重
        public int item;
        public int num;
    }
}
