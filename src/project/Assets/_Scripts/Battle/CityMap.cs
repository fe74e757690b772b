/*
 * Runs one city battle on a tick driven from outside, through Process rather than Unity's Update.
 * InitComponent builds the controllers and finds the child objects once, and SetCity must run
 * before StartGame because both read the city config. While running, each tick moves the monster
 * by the battle controller's speed. The swept area between the old and new positions damages stage
 * buildings, the camera follows, and the distance is recomputed. When BattleCtrl.CheckOver reports
 * the end, DealGamePrepareOver starts the final rush, and OnFinalRushOver later corrects the final
 * distance and checks for a record.
 */
using System.Collections.Generic;
using PelbeRio;
using Game.User;
using Table;
using UnityEngine;

public class CityMap : MonoBehaviour
{
    private bool                      _isRunning;         // 游戏开始后，就算还没准备完成也是true
    private bool                      _isPrepareOver;     // 游戏内部准备是否完成，游戏没死亡前一直是true
    /// <summary>
    /// Null until SetCity runs; StartGame, GetResult and OnFinalRushOver's callers depend on it
    /// being set.
    /// </summary>
    private TableMap                  _cityCfg;           // 当前城市配置
    private FinishLine                _finLin;            // 终点线
    private BattleArrow               _arrow;             // 瞄准箭头
    private Monster                   _monster;           // 怪物控制器
    private GroundRoot                _ground;            // 地板控制器
    private StageRoot                 _stage;             // 物件建筑roots控制器
    private WeatherCtrl               _weather;           // 天气系统
    private BombTrap                  _bomb;              // 炸弹陷阱
    private BattleCtrl                _ctrl;              // 战斗控制器
    private SkillCtrl                 _skill;             // 技能控制器
    /// <summary>
    /// Besides debugging, this same six-vertex array is refilled by CalcMonsterDamage on every move
    /// and handed to DamageStageInPoly, so GetDamagePoly returns the live polygon from the latest
    /// step.
    /// </summary>
    private Vector2[]                 _damagePoly;        // 用于调试

    public bool IsRunning()
    {
        return _isRunning;
    }

    public bool IsPrepareOver()
    {
        return _isPrepareOver;
    }

    public FinishLine GetFinishLine()
    {
        return _finLin;
    }

    public BattleArrow GetArrow()
    {
        return _arrow;
    }

    public Monster GetMonster()
    {
        return _monster;
    }

    public GroundRoot GetGround()
    {
        return _ground;
    }

    public StageRoot GetStageRoot()
    {
        return _stage;
    }

    public WeatherCtrl GetWeather()
    {
        return _weather;
    }

    public BombTrap GetBomb()
    {
        return _bomb;
    }

    public BattleCtrl GetBattleController()
    {
        return _ctrl;
    }

    public SkillCtrl GetSkillController()
    {
        return _skill;
    }

    public Vector2[] GetDamagePoly()
    {
        return _damagePoly;
    }

    public void InitComponent()
    {
        // _ctrl doubles as the "already initialised" marker, so repeated calls keep the existing
        // controllers instead of rebuilding them.
        if(_ctrl != null)
            return;

        _finLin = new FinishLine();
        _ctrl = new BattleCtrl();
        _skill = new SkillCtrl();
        _weather = new WeatherCtrl();
        _bomb = new BombTrap();
        _bomb.Init();
        _damagePoly = new Vector2[6];
        for (int i = 0; i < _damagePoly.Length; i++)
            _damagePoly[i] = Vector2.zero;

        // The children named arrow, monster, ground and stage must exist with these components; a
        // missing one makes Find return null and the next call throw.
        _arrow = transform.Find("arrow").GetComponent<BattleArrow>();
        _arrow.InitComponent();
        _monster = transform.Find("monster").GetComponent<Monster>();
        _monster.InitComponent();
        _ground = transform.Find("ground").GetComponent<GroundRoot>();
        _ground.InitComponent();
        _stage = transform.Find("stage").GetComponent<StageRoot>();
        _stage.InitComponent();

        // Parents the shared effect cache under this map so cached effects live in the map's
        // transform space.
        GameEffectFactory.I._cacheRoot.transform.parent = transform;
        // Must come after _arrow and _monster are assigned, since InitGuide moves them onto the
        // guide layer.
        InitGuide();
    }
    
    /// <summary>
    /// Only acts while the guide is unfinished; StartGame moves both objects back to the default
    /// layer.
    /// </summary>
    public void InitGuide()
    {
        if (ClientData.I.GuideOver)
            return;
        
        EffectManager.I.ChangeLayerToGuide(_arrow.gameObject);
        EffectManager.I.ChangeLayerToGuide(_monster.gameObject);
    }

    // 重置游戏数据状态
    public void ResetData()
    {
        // Clearing _isRunning sends Process back to TickOutSideGaming, where the arrow rotates
        // again for aiming.
        _isRunning = false;
        _isPrepareOver = false;

        _arrow.Show();
        _finLin.CleanSp();
        _bomb.ResetData();
        _skill.ResetData();
        _stage.ResetData();
        _ground.ResetData();
        _weather.ResetData();
        _monster.ResetAnimation();
    }

    // 重沟城市后，怪物开始运动，具体的运动由MoveMonster处理
    public  void StartGame(int gameTimes)
    {
        if (!ClientData.I.GuideOver)
        {
            EffectManager.I.ChangeLayerToDefault(_monster.gameObject);
            EffectManager.I.ChangeLayerToDefault(_arrow.gameObject);
            _monster.RemoveGuideNode();
        }

        _isRunning = true;
        // The rotation is read before the arrow is hidden, and its sign picks the run direction:
        // rotate 0 or more gives -1, and a negative value gives 1.
        float         rotate  = _arrow.GetRotate();
        _arrow.Hide();

        _skill.PrepareAll(_cityCfg);
        _stage._rule.FreshEnergyBuildingAble();
        _monster.StartToRun(rotate >= 0 ? -1 : 1);

        CityInfo      cityInfo = ClientData.I.GetCityInfo(_cityCfg.id);

        // 计算城市的固定加速因素(道具以及局外建筑)，CityRush只主管比赛时间释放的道具加速
        int           powerLv = ClientData.I.GetUpgradeLevel((int)EvolutionType.Strength) - _cityCfg.reduce;
        int           speedLv = ClientData.I.GetUpgradeLevel((int)EvolutionType.Speed) - _cityCfg.reduce;
        int           coinLv  = ClientData.I.GetUpgradeLevel((int)EvolutionType.Gold);
        float         power   = 1.0f;
        float         speed   = 1.0f;
        float         coin    = 1.0f;

        if (powerLv > 0)
        {
            // Table values are percentages, so value 20 turns power into 1.2; a missing row leaves
            // 1.0.
            TableUpgrade data = DataCache.GetTableData<TableUpgrade>(delegate(TableUpgrade c) { return c.type == (int)EvolutionType.Strength && c.level == powerLv;});
            if (data != null)
                power += data.value / 100.0f;
        }
        if (speedLv > 0)
        {
            TableUpgrade data = DataCache.GetTableData<TableUpgrade>(delegate(TableUpgrade c) { return c.type == (int)EvolutionType.Speed && c.level == speedLv;});
            if (data != null)
                speed += data.value / 100.0f;
        }
        if (coinLv > 0)
        {
            TableUpgrade data = DataCache.GetTableData<TableUpgrade>(delegate(TableUpgrade c) { return c.type == (int)EvolutionType.Gold && c.level == coinLv;});
            if (data != null)
                coin += data.value / 100.0f;
        }
        
        // Collects every item whose frommap lists this city; if a city id appears twice in one
        // item's frommap, that item is added twice.
        List<int> drops = new List<int>();
        foreach(TableItem item in DataCache.GetTable<TableItem>())
        {
            foreach (var fromId in item.frommap)
            {
                if(fromId == _cityCfg.id)
                    drops.Add(item.id);
            }
        }

        // Skill speed and coin are turned from percentages into fractions like the upgrades, but
        // skillObstacle is passed raw.
        BattleStartParam batStart = new BattleStartParam()
        {
            map         = this,
            gameTimes   = gameTimes,
            power       = power,                                        // 力量
            speed       = speed,                                        // 速度
            coin        = coin,                                         // 金币
            skillSpeed  = _skill.GetSpeedAddByCityTime((CityTimeType)_cityCfg.time) / 100.0f,   // 当前城市饱和技能速度的加成
            skillCoin   = _skill.SumValueByType(SkillType.GOLD) / 100.0f,   // 收集金币技能的加成
            skillObstacle = _skill.SumValueByType(SkillType.TRAP_OBSTACLE),   // 头上雷电技能障碍的概率
            cfgDistance = _cityCfg.distance,
            hisDistance = cityInfo.hisDistance,
            rotate      = rotate,                                       // 箭头旋转角度
            drops       = drops                                         // 可掉落列表
        };
        // The controller is started before bombs, weather and the finish line, which are set up
        // for the run after it.
        _ctrl.Start(batStart);
        _bomb.DealGameStart(_stage._rule._bombCfg);
        _weather.DealGameStart();
        _finLin.UpdateLine();
    }

    public void Process()
    {
        if (_isRunning)
            TickInGaming();
        else
            TickOutSideGaming();
    }

    private void TickInGaming()
    {
        _monster.Process();
        _weather.Process();
        _bomb.Process();
        _skill.Process();

        // After the final rush begins, or with a debug flag set, the subsystems still tick, but
        // the monster is not moved by the controller.
        if (_isPrepareOver || City.DEBUG_STOP_AUTOMOVE || City.DEBUG_MONSTER_SET_POS)
            return;

        // While a skill plays, weather blocks running or a debuff blocks running, the monster
        // stays put; the timer advances only if the skill allows it.
        if (_skill.IsPlaying || !_weather.MonsterRunAble() || !_monster.DebuffRunAble())
        {
            if (_skill.SkillTickTimeAble())
            {
                _ctrl.TickTimeOnly();
            }
        }
        else
        {
            // A ratio of -1 asks MoveMonster to derive the animation ratio from the current speed.
            MoveMonster(_ctrl._curSpeed, -1);
            _ctrl.Process(_monster._debuff);
            // DealGamePrepareOver runs only once, because it sets _isPrepareOver and the guard
            // above then returns early.
            if (_ctrl.CheckOver())
                DealGamePrepareOver();
        }
    }

    private void TickOutSideGaming()
    {
        // Null-conditional calls let this run before InitComponent has built the components.
        _weather?.Process();
        _monster?.Process();
        _arrow?.TickRotation();
    }

    /// <summary>
    /// Requires InitComponent first; skills are prepared here for the chosen city and prepared
    /// again in StartGame.
    /// </summary>
    public void SetCity(TableMap cityCfg)
    {
        _cityCfg = cityCfg;
        _ground.ResetTexture(cityCfg);
        _stage.ResetTexture(cityCfg);
        _monster.ResetAnimation();
        _skill.PrepareAll(_cityCfg);
        _weather.ResetWeather((WeatherType)cityCfg.weather);
        _arrow.CheckGuideAnimation();
        EffectManager.I.SetEffectLutWeather((CityTimeType)cityCfg.time);
    }

    private void DealGamePrepareOver()
    {
        _isPrepareOver = true;
        _bomb.DealGameOver();
        _weather.DealGameOver();
        _monster.RemoveDebuff();
        // The final rush is told whether the start was perfect, as judged by the controller.
        _skill.PlayFinalRush(_ctrl.IsPerfectStart());
    }

    public void OnFinalRushOver()
    {
        Vector3 stagePos = _stage.ChangeMapPosToStagePos(_monster.transform.localPosition);
        // Converts stage y to distance; a stage y of 2.5 gives 2.5 / 0.01 / 10 = 25.
        _ctrl.UpdateDistance(stagePos.y / 0.01f / 10f);        // 修正最终表现位置正确的距离在赋值给控制器
        // Only a strictly greater distance than the historic one counts as a new record.
        if (_ctrl._distance > _ctrl._hisDistance)
        {
            PelbeRio.AudioMgr.I.PlaySound(City.MUSIC_NEW_RECORD, false);
            BEventMgr.I.dispatchEvent(GameEvent.GAME_BEST_DISTANCE, _ctrl._distance);
        }
        _monster.StopRunning();
    }

    public void SetMonster(TableMonster cfg)
    {
        _monster.ChangeMonster(cfg);
        GameEffectFactory.I.ChangeGhostTexture(cfg.pic);
    }

    public void MoveMonster(float speed, float ratio = -1, bool withDamage = true)
    {
        // Speed 5 with a max of 10 gives ratio 1.0, and full speed gives 1.5.
        if (ratio < 0)
            ratio = speed / _ctrl._maxSpeed + 0.5f;
        float     delta   = City.DELTA_TIME;
        Vector3 posPre  = _monster.transform.localPosition;
        // A true return from Run means the monster touched the edge, which the controller handles
        // differently while a skill plays.
        if (_monster.Run(delta, speed, speed, ratio))
            _ctrl.HitEdge(_skill.IsPlaying);
        if (!_skill.IsPlaying)
            ShowRushEffect();
        Vector3 posCur = _monster.transform.localPosition;
        // The positions before and after the step define the swept area used for damage, camera
        // and distance.
        OnMonsterMove(posPre, posCur, withDamage);
    }

    public void OnMonsterMove(Vector3 prePos, Vector3 curPos, bool withDamage = true)
    {
        if(withDamage)
            CalcMonsterDamage(prePos, curPos);        // 计算怪物经过的地方给建筑造成伤害
        // Only the vertical change moves the camera; horizontal movement is ignored.
        MoveMap(curPos.y - prePos.y, 0);          // 设置地图相机相对移动
        Vector3 stagePos = _stage.ChangeMapPosToStagePos(curPos);
        _ctrl.UpdateDistance(stagePos.y / 0.01f / 10f);        // 更新距离显示
    }

    public void CalcMonsterDamage(Vector3 prePos, Vector3 curPos)
    {
        Vector3     areaLT,
                    areaRB;
        // Orders the two positions by y, so areaLT is the lower one. When the y values are equal,
        // the current position becomes areaLT.
        if (prePos.y < curPos.y)
        {
            areaLT = prePos;
            areaRB = curPos;
        }
        else
        {
            areaLT = curPos;
            areaRB = prePos;
        }

        areaLT = _stage.ChangeMapPosToStagePos(areaLT);
        areaRB = _stage.ChangeMapPosToStagePos(areaRB);
        // GRID_SIZE times 0.01 is one grid cell in map units; halfx is half the monster's width
        // and height is its full height.
        float   grid    = City.GRID_SIZE * 0.01f;
        float   halfx   = _monster._areaX * grid / 2;
        float   height  = _monster._areaY * grid;

        // Skips the step when even the top of the swept area lies below the stage start at y 0.
        if(areaRB.y + height < 0)
            return;

        // The six vertices trace the hull swept by the monster's rectangle. For start (0,0), end
        // (2,5), halfx 1 and height 3, the first branch gives (-1,0), (-1,3), (1,8), (3,8), (3,5),
        // (1,0).
        _damagePoly[0].x = areaLT.x - halfx;
        _damagePoly[0].y = areaLT.y;

        // 左侧怪物在右侧怪物的左边
        if (areaLT.x < areaRB.x)
        {
            _damagePoly[1].x = areaLT.x - halfx;
            _damagePoly[1].y = areaLT.y + height;
            _damagePoly[2].x = areaRB.x - halfx;
            _damagePoly[2].y = areaRB.y + height;
            _damagePoly[3].x = areaRB.x + halfx;
            _damagePoly[3].y = areaRB.y + height;
            _damagePoly[4].x = areaRB.x + halfx;
            _damagePoly[4].y = areaRB.y;
        }
        else
        {
            _damagePoly[1].x = areaRB.x - halfx;
            _damagePoly[1].y = areaRB.y;
            _damagePoly[2].x = areaRB.x - halfx;
            _damagePoly[2].y = areaRB.y + height;
            _damagePoly[3].x = areaRB.x + halfx;
            _damagePoly[3].y = areaRB.y + height;
            _damagePoly[4].x = areaLT.x + halfx;
            _damagePoly[4].y = areaLT.y + height;
        }

        _damagePoly[5].x = areaLT.x + halfx;
        _damagePoly[5].y = areaLT.y;

        // Damage covers every stage from the one at the start's bottom to the one at the end's
        // top; a negative start id is clamped to 0, and if toId is lower no stage is hit.
        int fromId = _stage.GetStageIdFromStagePos(areaLT.x, areaLT.y);
        int toId   = _stage.GetStageIdFromStagePos(areaRB.x, areaRB.y + height);
        fromId = fromId < 0 ? 0 : fromId;
        for (int i = fromId; i <= toId; i++)
            _stage.DamageStageInPoly(i, _monster._areaX, _monster._areaY, _damagePoly);
    }
    
    /// <summary>
    /// Damages an axis-aligned box of areaX by areaY grid cells centred on pos, converted into
    /// stage space.
    /// </summary>
    public void CalcAreaDamage(Vector3 pos, int areaX, int areaY)
    {
        float grid      = City.GRID_SIZE * 0.01f;
        float deltaX    = areaX * grid;
        float deltaY    = areaY * grid;
        Vector3 areaLT  = Vector3.zero,
                areaRB  = Vector3.zero;
        areaLT.x = pos.x - deltaX / 2;
        areaRB.x = pos.x + deltaX / 2;
        areaLT.y = pos.y - deltaY / 2;
        areaRB.y = pos.y + deltaY / 2;

        areaLT = _stage.ChangeMapPosToStagePos(areaLT);
        areaRB = _stage.ChangeMapPosToStagePos(areaRB);
        // 被取消
        if(areaRB.y < 0)
            return;

        int fromId = _stage.GetStageIdFromStagePos(areaLT.x, areaLT.y);
        int toId   = _stage.GetStageIdFromStagePos(areaRB.x, areaRB.y);
        fromId = fromId < 0 ? 0 : fromId;
        for (int i = fromId; i <= toId; i++)
            _stage.DamageStageInArea(i, areaLT, areaRB);
    }

    public void MoveMap(float dis, float time = 0f)
    {
        BattleMgr.I.GetCamera().Move(dis, time);
        // Stages and grounds are recycled after each camera move; the grounds also get the
        // direction flag, true when moving up.
        _stage.CircleStages();
        _ground.CircleGrounds(dis > 0);
    }

    public void OnEdgeSizeChange(int col)
    {
        // Uses Unity's object truth test, so an unassigned or destroyed monster makes this a
        // no-op.
        if (!this._monster)
            return;
        // Converts a column count to a half width in map units, using the same grid scale as the
        // damage code.
        float halfWidth  = col * City.GRID_SIZE * 0.01f / 2;
        _monster.SetEdge(halfWidth);
    }

    public void FlipMonsterDirection(int dir)
    {
        // A flip request is ignored unless the active skill permits it and the weather lets the
        // monster run.
        if(_skill.UserChangeMonsterDirAble() && _weather.MonsterRunAble())
            _monster.SetMonsterDirection(dir);
    }

    // 炸弹碰到怪物的时候强行调用烘焙机技能，用于真正的射击时机是怪物碰到炸弹的瞬间然后调用技能表现
    public bool OnBombHitMonster()
    {
        // A playing skill other than the banana trap blocks the bomb; the banana trap, or no
        // current skill, lets the barbette skill be tried.
        if (_skill.IsPlaying)
        {
            SkillEffectBase skill = _skill.GetCurrentSkill();
            if (skill != null && skill._skillType != SkillType.TRAP_BANANA)
                return false;
        }
        return _skill.TryToPlaySkill(_skill.GetSkillByType(SkillType.TRAP_BARBETTE));
    }

    public void ShowRushEffect(bool force = false)
    {
        // Uses the non-short-circuit operator; the effect shows until the controller marks the
        // rush over, or whenever forced.
        if (!_ctrl._rushOver | force)
        {
            Vector3 head = _monster.transform.localPosition;
            // Places the effect half the monster's height above its position.
            head.y += _monster._areaY * City.GRID_SIZE * 0.01f / 2;
            GameEffectFactory.I.PlayEffect(GameEffectType.RUSH, head.x, head.y);
        }
    }

    public void OnBuildingExplode(BuildingBase building)
    {
        // Moves the grid position to the building's centre, so effects and drops appear in the
        // middle of it.
        Vector3 pos = _stage.ChangeGridPosToMapPos(building._belongStage, building._gridX, building._gridY);
        pos.y += building._height / 2f;
        pos.x += building._width / 2f;

        _skill.HitBuilding(building);
        _ctrl.DestroyBuilding(building._cfg, _skill.IsPlaying);
        int dropId;
        // A drop is reported with a world position, made by transforming the map-local centre
        // through this object's transform.
        if (_ctrl.CheckDropItem(building._type, _skill.IsPlaying, out dropId))
        {
            PelbeRio.AudioMgr.I.PlaySound(City.MUSIC_ITEM_DROP, false);
            BEventMgr.I.dispatchEvent(GameEvent.DROP_ITEM, new DropItemInfo()
            {
                worldPos = transform.TransformPoint(pos),
                id       = dropId
            });
        }

        _ctrl.AddCoin(building._cfg.coin);

        if(building._explodeAble)
            GameEffectFactory.I.PlayEffect(GameEffectType.EXPLODE, pos.x, pos.y);
        if (building._cfg.icon > 0)
            GameEffectFactory.I.PlayEffect(GameEffectType.FLYCOIN, pos.x, pos.y, building._cfg.icon);
        
        if (building._type == BuildingType.OBSTACLE)
        {
            PelbeRio.BEventMgr.I.dispatchEvent(GameEvent.SHOW_BAR_RED);
            // The impact effect sits one unit above the monster, and one unit further left when
            // the direction is not 1.
            if(_monster._dir == 1)
                GameEffectFactory.I.PlayEffect(GameEffectType.IMPACT, _monster.transform.localPosition.x, _monster.transform.localPosition.y + 1);
            else
                GameEffectFactory.I.PlayEffect(GameEffectType.IMPACT, _monster.transform.localPosition.x - 1, _monster.transform.localPosition.y + 1);
        }
    }

    public bool CheckAddDebuffAble()
    {
        if(_skill.IsPlaying)
            return false;
        return true;
    }

    /// <summary>
    /// While a skill plays, thunder is allowed only if the current skill's ForceStop returns true.
    /// </summary>
    public bool CheckThunderAble()
    {
        if (_skill.IsPlaying)
        {
            if(_skill.GetCurrentSkill().ForceStop())
                return true;
            else
                return false;
        }
        return true;
    }

    /// <summary>
    /// Turns a distance back into a stage y; distance 25 with a _disRatio of 1 gives start + 2.5.
    /// </summary>
    public float GetScoreTruePositionY(int distance)
    {
        return (_stage._stageStartY + distance * 10.0f / _ctrl._disRatio * 0.01f);
    }

    public BattleResult GetResult()
    {
        BattleResult result = new BattleResult();
        result.city        = _cityCfg.id;
        result.coin        = _ctrl._coin;
        result.distance    = _ctrl._distance;
        result.drops       = new List<int>();
        foreach (int id in _ctrl._drop._curDrops)
            result.drops.Add(id);

        result.damages = new Dictionary<int, int>();
        // The array index becomes the dictionary key, and only indices with a positive count are
        // included.
        for (int i = 0; i < _ctrl._destroys.Length; i++)
        {
            if(_ctrl._destroys[i] > 0)
                result.damages.Add(i, _ctrl._destroys[i]);
        }

        return result;
    }

    public void Vibrate()
    {
        // Vibrates unless the player turned shaking off in local storage.
        if (!BStorage.I.getBool(LocalKey.DISABLE_SHAKE))
            Handheld.Vibrate();
    }
}
