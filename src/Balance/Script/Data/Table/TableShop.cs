/*
 * One shop table row; type and costtype store enum values as ints.
 */
namespace Table
{
    // 商店表
    public class TableShop
    {
        public int id;
        public int type;           // ShopType
        public int price;
        public int costtype;       // BasicType
        public int get;            // 蛋id
    }
}
