/*
 * One lottery table row: an id with its draw weight.
 */
namespace Table
{
    // 抽奖表，id 即金币倍数
    public class TableLottery
    {
        public int id;
        public int weight;
    }
}
