/// <summary>
/// Describes a weather change: which weather it is and whether it is heavy.
/// </summary>
public class WeatherChangeStruct
{
    public WeatherType type;
    public bool isHeavy;
}
