//卡片权重
public class DropWeight
{
    public int id;
    public int weight;

    public DropWeight(int dropId)
    {
        id = dropId;
        // Every entry starts at weight 100, whatever its id.
        weight = 100;
    }
}
