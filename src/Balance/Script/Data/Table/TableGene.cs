/*
 * One row of the gene table as read from JSON, one public field per column.
 */
namespace Table
{
    // 基因（技能）表
    public class TableGene
    {
        public int id;
        public int level;
        public int type;           // SkillType
        public int value;
        public float effect;
        public string describe1;   // 技能名
        public string describe2;   // 技能描述
    }
}
