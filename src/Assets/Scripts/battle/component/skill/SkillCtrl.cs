/*
 * Manages battle skills. It builds one SkillStruct per owned monster gene and per trap building
 * type in the city, tracks their energy, and runs at most one SkillEffectBase at a time. Process
 * drives the skills each tick: it starts and then advances the current effect until IsOver, and
 * otherwise plays the first ready skill. HitBuilding feeds energy from building hits, and
 * PlaySkill creates each effect class once and reuses it. PlayFinalRush sets IsFinal, which stops
 * automatic skill picks and ends with GAME_FINAL_RUSH_OVER. Passive bonuses are sums of gene
 * values.
 */
using System;
using System.Collections.Generic;
using Table;
using PelbeRio;
using Game.User;
using UnityEngine;

//技能控制
public class SkillCtrl
{
    /// <summary>
    /// A cache keyed by class name, so each effect type has one instance that is reused across
    /// plays and games.
    /// </summary>
    public Dictionary<string, SkillEffectBase> _allEffects = new Dictionary<string, SkillEffectBase>();
    /// <summary>
    /// Order matters: GetSkillByType and CheckNextSkill both take the first match.
    /// </summary>
    public List<SkillStruct> _allDatas = new List<SkillStruct>();
    private SkillEffectBase _currentSkill;
    public bool IsPlaying { get; private set; }
    public bool IsFinal { get; private set; }
    public SkillEffectBase GetCurrentSkill()
    {
        return _currentSkill;
    }

    //战斗开始初始化技能
    public void PrepareAll(TableMap cityCfg)
    {
        IsPlaying = false;
        IsFinal = false;
        _currentSkill = null;

        _allDatas.Clear();

        //使用的龙能量技能
        foreach (var monInfo in ClientData.I.monsterDic.Values) {
            var monCfg = DataCache.GetTableData<TableMonster>(m => { return m.id == monInfo.id; });
            var genCfg = DataCache.GetTableData<TableGene>(s => { return ((s.id == monCfg.gene) && (s.level == monInfo.level)); });
            // The skill type comes from the gene config's type column, and the gene is kept for
            // its value.
            _allDatas.Add(new SkillStruct((SkillType)genCfg.type, genCfg));
        }

        //地物能量技能 or 直接发动技能
        var buildCfgList = DataCache.GetTableDataList<TableBuild>(b => { return b.cityid == cityCfg.id; });
        foreach (var buildCfg in buildCfgList) {
            // Only trap buildings whose type maps to a skill are added, once per skill type. A
            // type already supplied by a monster gene is also skipped. Trap entries carry a null
            // gene.
            if (buildCfg.istrap != 1) {
                continue;
            }

            var skType = GetSkillTypeFromBuildingType((BuildingType)buildCfg.type);
            if (skType == SkillType.NONE) {
                continue;
            }

            var oldInfo = GetSkillByType(skType);
            if (oldInfo != null) {
                continue;
            }

            _allDatas.Add(new SkillStruct(skType, null));
        }

        //排序用，最终冲刺避免受到其他技能的影响
        _allDatas.Sort((l, r) => { return (l.skType == SkillType.Z_RUSH ? 0 : 1).CompareTo(r.skType == SkillType.Z_RUSH ? 0 : 1); });
    }

    //关闭游戏时重置数据
    public void ResetData()
    {
        // Only energy and flags are cleared; _allDatas stays until the next PrepareAll.
        if (_currentSkill != null) {
            _currentSkill.StopAll();
        }

        foreach (var info in _allDatas) {
            info.curEnergy = 0;
        }

        IsPlaying = false;
        IsFinal = false;
        _currentSkill = null;
    }

    public void Process()
    {
        //技能播放控制
        if (IsPlaying && _currentSkill != null) {
            if (_currentSkill.IsOver) {
                IsPlaying = false;
                _currentSkill = null;
                // When the final rush effect finishes, the over event is dispatched once and
                // IsFinal stays set.
                if (IsFinal) {
                    BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_FINAL_RUSH_OVER);
                }
            }
            else {
                //启动技能
                if (!_currentSkill.Started) {
                    _currentSkill.Start();
                }
                else {
                    _currentSkill.Process();
                }
            }
        }
        else if (!IsFinal) {
            //播放下一个技能（如果有）
            CheckNextSkill();
        }
    }

    //当前是否可以修改时间比例
    public bool SkillTickTimeAble()
    {
        // With no effect playing, game time can always be changed.
        return (_currentSkill == null) || _currentSkill.CanTickGameTime;
    }

    //当前是否可以修改龙的位置
    public bool UserChangeMonsterDirAble()
    {
        return (_currentSkill == null) || _currentSkill.CanChangeMonsterDir;
    }

    //直接尝试播放技能
    public bool TryToPlaySkill(SkillStruct skill)
    {
        if (skill == null) {
            return false;
        }

        // A running effect is replaced only if ForceStop succeeds; otherwise the request fails and
        // the current effect keeps playing.
        if ((_currentSkill != null) && !_currentSkill.ForceStop()) {
            return false;
        }

        // Types without an effect class, such as the passive bonus types, return false.
        switch (skill.skType) {
            case SkillType.GIANT:
                PlaySkill<TurnGiant>(skill);
                return true;
            case SkillType.Z_RUSH:
                PlaySkill<ZRush>(skill);
                return true;
            case SkillType.TRAP_SPRING:
                PlaySkill<SpringJump>(skill);
                return true;
            case SkillType.TRAP_BANANA:
                PlaySkill<BananaPeel>(skill);
                return true;
            case SkillType.TRAP_ACCELERATE:
                PlaySkill<Accelerate>(skill);
                return true;
            case SkillType.PERFECT_START:
                PlaySkill<FinalRush>(skill);
                return true;
            case SkillType.TRAP_BARBETTE:
                PlaySkill<BarbetteBomb>(skill);
                return true;
        }

        return false;
    }

    //返回玩家技能
    public List<SkillStruct> GetMonsterSkillList()
    {
        var result = new List<SkillStruct>();
        var skillInfo = GetSkillByType(SkillType.GIANT);
        if (skillInfo != null) {
            result.Add(skillInfo);
        }

        skillInfo = GetSkillByType(SkillType.Z_RUSH);
        if (skillInfo != null) {
            result.Add(skillInfo);
        }

        return result;
    }

    //获取龙在该区域的直线速度加成
    public int GetSpeedAddByCityTime(CityTimeType tp)
    {
        var skType = SkillType.NONE;
        // Any other time type leaves NONE, which is summed like any other type.
        switch (tp) {
            case CityTimeType.DAY:
                skType = SkillType.DAY_SPEED;
                break;
            case CityTimeType.EVENING:
                skType = SkillType.EVENING_SPEED;
                break;
            case CityTimeType.NIGHT:
                skType = SkillType.NIGHT_SPEED;
                break;
        }

        return SumValueByType(skType);
    }

    //获取当前天气抗性值
    public int GetWeatherDefense(WeatherType weather)
    {
        var skType = SkillType.NONE;
        switch (weather) {
            case WeatherType.RAIN:
                skType = SkillType.DEFENSE_RAIN;
                break;
            case WeatherType.SNOW:
                skType = SkillType.DEFENSE_SNOW;
                break;
            case WeatherType.THUNDER:
                skType = SkillType.DEFENSE_THUNDER;
                break;
        }
        return SumValueByType(skType);
    }

    //获得金币加成值
    public int GetGoldAdd()
    {
        return SumValueByType(SkillType.GOLD);
    }

    //获得障碍物抗性值
    public int GetObstacleDefense()
    {
        return SumValueByType(SkillType.TRAP_OBSTACLE);
    }

    //根据技能类型获得当前技能总值
    public int SumValueByType(SkillType skType)
    {
        var skillValue = 0;
        foreach (var info in _allDatas) {
            // Only gene-backed entries count, so trap entries add nothing. Example: two DAY_SPEED
            // genes with values 5 and 3 sum to 8.
            if ((info.monsterGene != null) && (info.skType == skType)) {
                skillValue += info.monsterGene.value;
            }
        }
        return skillValue;
    }

    public SkillStruct GetSkillByType(SkillType skType)
    {
        foreach (var info in _allDatas) {
            if (info.skType == skType) {
                return info;
            }
        }

        return null;
    }

    public bool CheckNextSkill()
    {
        foreach (var info in _allDatas) {
            // Only the first ready entry is tried; if it fails to play, no other entry is tried on
            // this tick.
            if (info.IsReady()) {
                return TryToPlaySkill(info);
            }
        }

        return false;
    }

    public void PlayFinalRush(bool isPerfect)
    {
        if (_currentSkill != null) {
            _currentSkill.StopAll();
        }

        // Set before playing, so Process stops picking other ready skills.
        IsFinal = true;

        var skillInfo = GetSkillByType(SkillType.PERFECT_START);
        // The over event fires immediately when the start is not perfect, when no PERFECT_START
        // skill exists, or when it cannot play.
        if (!isPerfect || (skillInfo == null) || !TryToPlaySkill(skillInfo)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_FINAL_RUSH_OVER);
        }
    }

    //阻碍物获得能量值
    public void HitBuilding(BuildingBase building)
    {
        // While the final rush effect runs, building hits give no energy.
        if ((_currentSkill != null) && IsFinal) {
            return;
        }

        var buildCfg = building._cfg;
        var skType = GetSkillTypeFromBuildingType((BuildingType)buildCfg.type);
        if (skType == SkillType.NONE) {
            return;
        }

        var battleCtrl = BattleMgr.I.GetMap().GetBattleController();
        // Banana hits are ignored until the battle controller's _rushOver is set.
        if ((buildCfg.type == (int)BuildingType.BANANA) && !battleCtrl._rushOver) {
            return;
        }
        var skillInfo = GetSkillByType(skType);
        if (skillInfo == null) {
            return;
        }

        // When AddEnergy returns true for a gene-backed skill, the gain is shown with a sound and
        // an event, and the hit ends there. In every other case, including trap entries without a
        // gene, the skill is tried at once.
        if (skillInfo.AddEnergy() && (skillInfo.monsterGene != null)) {
            var map = BattleMgr.I.GetMap();
            var pos = map.GetStageRoot().ChangeGridPosToMapPos(building._belongStage, building._gridX, building._gridY);
            // The grid position is the building's corner; adding half its size centres the effect.
            pos = pos + new Vector3(building._width / 2f, building._height / 2f, 0f);
            //播放获得能量音效
            BMonoSingleton<AudioMgr>.I.PlaySound(City.MUSIC_GAIN_ENERGY);
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_SKILL_ENERGY, new SkillEnergyUpdateInfo {
                skType = skillInfo.skType,
                energy = skillInfo.curEnergy,
                isAdd = true,
                worldPos = map.transform.TransformPoint(pos)
            });
            return;
        }

        //尝试播放技能
        TryToPlaySkill(skillInfo);
    }

    //生成技能效果
    public void PlaySkill<T>(SkillStruct skill) where T : SkillEffectBase, new()
    {
        var tp = typeof(T);
        if (!_allEffects.ContainsKey(tp.Name)) {
            _allEffects.Add(tp.Name, (SkillEffectBase)Activator.CreateInstance(tp));
        }

        //清掉当前技能进度
        IsPlaying = true;
        // Only energy-based skills reset their energy and send the UI an update with isAdd false.
        if (skill.needEnergy > 0) {
            skill.curEnergy = 0;
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_SKILL_ENERGY, new SkillEnergyUpdateInfo {
                skType = skill.skType,
                energy = skill.curEnergy,
                isAdd = false,
                worldPos = Vector3.zero
            });
        }

        _currentSkill = _allEffects[tp.Name];
        // The gene is passed to InitConfig and is null for trap skills.
        _allEffects[tp.Name].InitConfig(skill.monsterGene);
        BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_SKILL_START, skill);
    }

    /// <summary>
    /// Building types without a skill map to NONE, which callers treat as no skill.
    /// </summary>
    public static SkillType GetSkillTypeFromBuildingType(BuildingType buildType)
    {
        switch (buildType) {
            case BuildingType.OBSTACLE: // 障碍物
                return SkillType.TRAP_OBSTACLE;
            case BuildingType.BARBETTE: // 重型基座(炮台)
                return SkillType.TRAP_BARBETTE;
            case BuildingType.SPRING: // 弹簧板
                return SkillType.TRAP_SPRING;
            case BuildingType.ACCELERATE: // 推进器
                return SkillType.TRAP_ACCELERATE;
            case BuildingType.BANANA: // 香蕉皮
                return SkillType.TRAP_BANANA;
            case BuildingType.GIANT_ENERGY: // 巨人加速道具
                return SkillType.GIANT;
            case BuildingType.Z_ENERGY: // Zrush技能道具
                return SkillType.Z_RUSH;
            default:
                return SkillType.NONE;
        }
    }
}
