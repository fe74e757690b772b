/*
 * One monster table row read from JSON. Columns that hold several numbers, such as size and the
 * food arrays, are int arrays, and a column absent from a JSON row leaves its array field null.
 */
namespace Table
{
    // 怪物表
    public class TableMonster
    {
        public int id;
        public string name;
        public int order;          // 排序
        public int gene;           // TableGene.id
        public string spine;
        public int dir;            // 美术朝向 1/-1
        public int[] size;         // 占格 [w] 或 [w,h]
        public string pic;
        public string pic2;
        public string logo2;
        public int[] food1;        // 各等级喂养所需物品
        public int[] food2;
        public int[] food3;
        public int[] food4;
        public int[] food5;
    }
}
