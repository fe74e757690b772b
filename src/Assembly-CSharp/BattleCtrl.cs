/*
 * Holds one run's numeric state. BattleStartParam carries the player's stats and skill bonuses
 * into Start, which turns them into a capped top speed, a capped play time, coin and distance
 * multipliers and an opening grade from the launch angle. Each step, Process advances the clock
 * and sets _curSpeed through a rush phase, a steady phase and a final slowdown, while HitEdge and
 * DestroyBuilding shorten the remaining time. CheckOver turns true once elapsed time reaches the
 * total. Start must run first because it fills every ratio the other methods read.
 */
using System.Collections.Generic;
using PelbeRio;

/// <summary>
/// Input for BattleCtrl.Start. skillSpeed and skillCoin are fractions added to 1, while
/// skillObstacle is a percentage.
/// </summary>
public class BattleStartParam
{
    public CityMap map;

    public int gameTimes;
    /// <summary>
    /// 武士道
    /// </summary>
    public float rotate;
    /// <summary>
    /// 必杀
    /// </summary>
    public float power;
    /// <summary>
    /// 御雷
    /// </summary>
    public float speed;
    /// <summary>
    /// 财宝
    /// </summary>
    public float coin;

    public float skillSpeed;
    public float skillCoin;
    public float skillObstacle;
    
    public List<int> drops;

    public int cfgDistance;
    public int hisDistance;
}

public class BattleCtrl
{
    public bool _pause;
    public bool _isOver;
    public bool _rushOver;
    /// <summary>
    /// Opening type.
    /// </summary>
    public GameStartMode _startMode;
    public DropCtrl _drop;
    /// <summary>
    /// float. s, totalTime.
    /// </summary>
    public float _useTime;
    public float _rushTime;
    public float _normalTime;
    public float _totalTime;
    /// <summary>
    /// float. /s.
    /// </summary>
    public float _curSpeed;
    public float _maxSpeed;
    public int _hitEdgeTimes;
    public int _hitBuildingTimes;
    public float _totalReduce;
    /// <summary>
    /// Destroy counts indexed by building type value; DestroyBuilding increments the slot for
    /// cfg.type, so type values must fit within the 14 slots.
    /// </summary>
    public int[] _destroys;
    /// <summary>
    /// Multiplier on time lost per destroyed building, set in Start to 1/(1+skillObstacle/100): a
    /// skillObstacle of 25 gives 0.8, so each penalty shrinks by a fifth.
    /// </summary>
    public float _obstacleRatio = 1f;
    /// <summary>
    /// Bonus built from the speed and time that went over their caps; after scaling by
    /// City.EXTRA_RATIO it raises both the coin rate and the distance ratio.
    /// </summary>
    public float _extraRatio;
    public float _angleRatio;
    
    public float _coinRate;
    public float _disRatio;
    public float _speedRatio;
    public float _timeRatio;

    public CityMap _map;
    public int _coin;
    public int _distance;
    public int _maxDistance;
    public int _hisDistance;

    public BattleCtrl()
    {
        _drop = new DropCtrl();
        _destroys = new int[14];
    }

    /// <summary>
    /// Resets counters and derives every per-run ratio that Process, UpdateDistance and AddCoin
    /// later read.
    /// </summary>
    public void Start(BattleStartParam param)
    {
        _isOver = false;
        _rushOver = false;
        _useTime = 0;
        _map = param.map;
        _coin = 0;
        _distance = 0;
        _maxDistance = param.cfgDistance;
        _hisDistance = param.hisDistance;
        _hitEdgeTimes = 0;
        _hitBuildingTimes = 0;
        _totalReduce = 0;

        _drop.SetDropAbleList(param.gameTimes, param.drops);
        for (int i = 0; i < 14; i++)
        {
            _destroys[i] = 0;
        }

        float rushTime = City.TIME_RUSH;
        float normalTime = City.TIME_GAME;
        int maxTime = City.TIME_MAX;
        _rushTime = rushTime;    // s
        _normalTime = normalTime;
        _obstacleRatio = 1 / (1 + param.skillObstacle / 100f);

        _extraRatio = 0f;
        float rotate = param.rotate;
        float power = param.power;
        float speed = param.speed;
        float coin = param.coin;

        // Speed above City.SPEED_MAX is not lost but becomes extra ratio in units of SPEED_BASE: a
        // raw speed of 2.5 bases against a cap of 2 bases adds 0.5.
        _maxSpeed = City.SPEED_BASE * speed * (1f + param.skillSpeed);
        if (_maxSpeed > City.SPEED_MAX)
        {
            float exSpeed = _maxSpeed - City.SPEED_MAX;
            _extraRatio += exSpeed / City.SPEED_BASE;
            _maxSpeed = City.SPEED_MAX;
        }

        _speedRatio = _maxSpeed / City.SPEED_BASE;

        // Play time beyond City.TIME_MAX is treated the same way as excess speed, measured in
        // units of the base game time.
        _normalTime *= power;
        if (_normalTime > maxTime)
        {
            float exTime = _normalTime - maxTime;
            _extraRatio += exTime / normalTime;
            _normalTime = maxTime;
        }
        _timeRatio = _normalTime / normalTime;
        _extraRatio *= City.EXTRA_RATIO;
        _coinRate = (coin + _extraRatio) * (1f + param.skillCoin);
        // Coins scale by (coin stat + extra) times (1 + skillCoin); distance scales only by 1 +
        // extra.
        _disRatio = 1f + _extraRatio;

        rotate = System.Math.Abs(rotate);
        // A launch angle of zero gives the largest boost, 1 + ARROW_RATIO. An angle equal to
        // ARROW_ROTATION gives 1, and wider angles drop below 1. The boost is applied after
        // _speedRatio is taken, so it does not appear there.
        _angleRatio = 1 + (1 - rotate / City.ARROW_ROTATION) * City.ARROW_RATIO;
        _maxSpeed *= _angleRatio;

        _curSpeed = _maxSpeed * City.RUSH_SPEED_POWER;
        _totalTime = _rushTime + _normalTime;

        _startMode = GameStartMode.UMM;
        // Grades the launch by absolute angle. Below one seventh of ARROW_ROTATION is PERFECT,
        // below three sevenths GREAT, below five sevenths NICE, and anything wider stays UMM.
        float perfectMax = City.ARROW_ROTATION / 3.5f;
        if (rotate < perfectMax * 0.5f)
        {
            _startMode = GameStartMode.PERFECT;
        }
        else if (rotate < perfectMax * 1.5f)
        {
            _startMode = GameStartMode.GREAT;
        }
        else if (rotate < perfectMax * 2.5f)
        {
            _startMode = GameStartMode.NICE;
        }

        if (_startMode == GameStartMode.PERFECT)
        {
            AudioMgr.I.PlaySound(City.MUSIC_START_PERFECT, false);
        }
        else
        {
            AudioMgr.I.PlaySound(City.MUSIC_START_NORMAL, false);
        }
    }

    public bool IsPerfectStart()
    {
        return _startMode == GameStartMode.PERFECT;
    }

    /// <summary>
    /// Once set, _isOver stays true until the next Start.
    /// </summary>
    public bool CheckOver()
    {
        if (_useTime >= _totalTime)
        {
            _isOver = true;
        }
        return _isOver;
    }

    /// <summary>
    /// Advances one fixed City.DELTA_TIME step and recomputes _curSpeed. During rush the speed is
    /// the rush multiple of top speed; the first step past rush hides the speed effect once.
    /// </summary>
    public void Process(DebuffBase debuff)
    {
        if (_isOver)
        {
            return;
        }

        _useTime += City.DELTA_TIME;
        if (_useTime < _rushTime)
        {
            _curSpeed = _maxSpeed * City.RUSH_SPEED_POWER;
        }
        else
        {
            if (!_rushOver)
            {
                _rushOver = true;
                GameEffectFactory.I.HideSpeedEffect();
            }
            if (_rushOver)
            {
                _curSpeed = _maxSpeed;
            }
            // In the final SPEED_LESS_TIME fraction of the total, speed follows 1 - p², where p is
            // the share of normal time used. At p = 0.5 the speed is 75% of top speed; at p = 1,
            // reached at _totalTime, it is zero.
            if (_useTime > _totalTime - _totalTime * City.SPEED_LESS_TIME)
            {
                float percent = (_useTime - _rushTime) / _normalTime;
                float ratio = 1 - percent * percent;
                _curSpeed = _maxSpeed * ratio;
            }
        }

        if (debuff != null)
        {
            // A debuff reduce of 0.3 leaves 70% of the speed; a reduce above 1 would go negative,
            // and the clamp below sets that to zero.
            _curSpeed *= 1 - debuff._reduce;
        }

        if (_curSpeed < 0)
        {
            _curSpeed = 0;
        }
    }

    public void TickTimeOnly()
    {
        _useTime += City.DELTA_TIME;
    }

    /// <summary>
    /// Does nothing when no configured distance exists; otherwise stores the raw distance times
    /// _disRatio, truncated toward zero.
    /// </summary>
    public void UpdateDistance(float dis)
    {
        if (_maxDistance <= 0)
        {
            return;
        }
        _distance = (int)(dis * _disRatio);
    }

    public void AddCoin(int num)
    {
        // Truncates after scaling: 3 coins at rate 1.5 add 4.
        _coin += (int)(num * _coinRate);
    }

    /// <summary>
    /// The sound always plays. The time penalty applies only after the rush phase and outside
    /// skills. The configured amount divided by 1000 comes off both normal and total time, so the
    /// slowdown curve stays aligned.
    /// </summary>
    public void HitEdge(bool isPlayingSkill = false)
    {
        AudioMgr.I.PlaySound(City.MUSIC_HIT_EDGE, false);
        if (!_rushOver | isPlayingSkill)
        {
            return;
        }
        _hitEdgeTimes++;
        _totalReduce += (float)City.HIT_EDGE_REDUCE / 1000;
        _normalTime -= (float)City.HIT_EDGE_REDUCE / 1000;
        _totalTime -= (float)City.HIT_EDGE_REDUCE / 1000;
    }

    public void DestroyBuilding(Table.TableBuild cfg, bool isPlayingSkill = false)
    {
        _hitBuildingTimes++;
        _destroys[cfg.type]++;
        switch (cfg.type)
        {
            case (int)BuildingType.SMALL:
            case (int)BuildingType.BIG:
            case (int)BuildingType.TREE:
                AudioMgr.I.PlaySound(City.MUSIC_DESTROY_1, false);
                break;
            case (int)BuildingType.ETC:
                AudioMgr.I.PlaySound(City.MUSIC_DESTROY_2, false);
                break;
            case (int)BuildingType.TRAP:
                AudioMgr.I.PlaySound(City.MUSIC_TRAP_OBSTACLE, false);
                break;
        }
        if (!_rushOver || isPlayingSkill)
        {
            return;
        }
        // The penalty is the building's reduce divided by 1000, scaled by _obstacleRatio: reduce
        // 500 with ratio 0.8 removes 0.4 s.
        float reduce = (float)cfg.reduce / 1000 * _obstacleRatio;
        _totalReduce += reduce;
        _normalTime -= reduce;
        _totalTime -= reduce;
    }

    /// <summary>
    /// Only BIG and SMALL buildings can drop items, and itemId is 0 for the other types. DropCtrl
    /// decides the drop from the current scaled distance.
    /// </summary>
    public bool CheckDropItem(BuildingType type, bool isPlaying, out int itemId)
    {
        itemId = 0;
        if (type != BuildingType.BIG && type != BuildingType.SMALL)
        {
            return false;
        }
        return _drop.TryDrop(_distance, out itemId);
    }
}
