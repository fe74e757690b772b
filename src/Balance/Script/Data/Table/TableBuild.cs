namespace Table
{
    // 建筑表
    public class TableBuild
    {
        public int id;
        public int cityid;
        public int type;           // BuildingType
        public int istrap;
        public int[] area;         // 占格 [w] 或 [w,h]
        public int[] gap;          // 间隔 [min] 或 [min,max]
        public int iscommon;
        public string pic;
        public int reduce;         // 撞击损失毫秒
        public int coin;
        public int icon;           // 飞金币数量
    }
}
