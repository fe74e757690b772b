/// <summary>
/// Weather debuffs on the monster: the factory picks a subclass for each weather, the base sets the
/// shared reduction value, and Start, Process and Remove are hooks that do nothing unless
/// overridden.
/// </summary>
public class DebuffBase
{
    public WeatherType _type;
    public float _reduce;
    public bool _stopMonsterRun;

    public static DebuffBase GetDebuffByWeather(WeatherType weather)
    {
        DebuffBase d = null;
        switch (weather)
        {
            case WeatherType.RAIN:
                d = new DebuffSoaking();
                break;
            case WeatherType.SNOW:
                d = new DebuffFrozen();
                break;
            case WeatherType.THUNDER:
                d = new DebuffPalsy();
                break;
        }
        // Any other weather falls through the switch, so callers get null.
        return d;
    }

    public DebuffBase(WeatherType weather)
    {
        _type = weather;
        _reduce = City.WEATHER_REDUCE;
        _stopMonsterRun = false;
    }

    public virtual void Start() {}

    public virtual void Remove() { }

    public virtual void Process() { }
}
