/// <summary>
/// 状态机示例的实体：待机、漂浮、滑行
/// </summary>
public class EntityA
{
}
